/*
 * Holds the server, user and password parts of a connection string, with the same null-to-empty
 * Merge rules as DBConnections.
 */
using System;
using Newtonsoft.Json;

namespace PrisaZa.BriteFen.Objects.Configurations
{
    public class PatternConnectionString : ICloneable
    {
        /// <summary>
        /// A null part is left out when serialised, and a JSON null is skipped on read.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Server { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string User { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Password { get; set; }

        public object Clone()
        {
            return new PatternConnectionString
            {
                Server = this.Server,
                User = this.User,
                Password = this.Password
            };
        }

        /// <summary>
        /// Returns null unless all three parts are non-empty. For example, Server s, User u and
        /// Password p give "Data Source =s;User ID =u;Password =p;", which has no catalog part.
        /// </summary>
        public string GetPatternConnectionString()
        {
            if (!string.IsNullOrEmpty(Server) && !string.IsNullOrEmpty(User) && !string.IsNullOrEmpty(Password))
            {
                return $"Data Source ={Server};User ID ={User};Password ={Password};";
            }
            return null;
        }

        /// <summary>
        /// Fills each null or empty part from general, or with an empty string when general or its
        /// part is null. Afterwards no part is null, but GetPatternConnectionString still returns
        /// null if any part ended up empty.
        /// </summary>
        public void Merge(PatternConnectionString general)
        {
            if (general != null)
            {
                if (string.IsNullOrEmpty(Server))
                {
                    Server = general.Server ?? string.Empty;
                }
                if (string.IsNullOrEmpty(User))
                {
                    User = general.User ?? string.Empty;
                }
                if (string.IsNullOrEmpty(Password))
                {
                    Password = general.Password ?? string.Empty;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(Server))
                {
                    Server = string.Empty;
                }
                if (string.IsNullOrEmpty(User))
                {
                    User = string.Empty;
                }
                if (string.IsNullOrEmpty(Password))
                {
                    Password = string.Empty;
                }
            }
        }

        public override string ToString()
        {
            return $"[{GetType().Name}: Server={Server}, User={User}, Password={Password}]";
        }
    }
}
