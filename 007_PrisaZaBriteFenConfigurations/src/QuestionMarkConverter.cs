/*
 * Json.NET converter, used only for reading, that repairs the ProcessID of configuration entries
 * before they are built. ReadJson loads a JObject or JArray, rewrites each ProcessID through
 * GetUniqueProcessID, then builds the target. It records in IsChanged whether any ID was replaced,
 * so ConfigManager knows to save the file back.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using PrisaZa.BriteFen.Objects.Configurations;
using System.Threading;

namespace PrisaZa.BriteFen.Configurations
{
    internal class QuestionMarkConverter : JsonConverter
    {
        private Type[] types;

        internal QuestionMarkConverter(Type[] types)
        {
            this.types = types;
        }

        public override bool CanConvert(Type objectType)
        {
            // Matches by exact type equality, so derived types are not handled.
            return types.Any(t => t == objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A start-object token is read as one object; anything else is read as a list of
            // ParserPreConfiguration.
            if (reader.TokenType == JsonToken.StartObject)
            {
                // Se está leyendo un objeto PreConfiguration
                JObject jObject = JObject.Load(reader);
                bool isChanged = false;
                foreach (var property in jObject.Children().Cast<JProperty>())
                {
                    if (property.Name == "ProcessID")
                    {
                        Tuple<long, bool> result = GetUniqueProcessID(property.Value.ToString());
                        property.Value = result.Item1;
                        isChanged = result.Item2;
                    }

                }
                // Created with the parameterless constructor and filled from the rewritten
                // JObject, so the numeric ProcessID replaces the original text.
                object objectInstance = Activator.CreateInstance(objectType);

                serializer.Populate(jObject.CreateReader(), objectInstance);
                PreParserConfiguration config = objectInstance as PreParserConfiguration;
                if (config != null)
                {
                    config.IsChanged = isChanged;
                }

                return objectInstance;
            }
            else
            {
                // Array elements must be objects, since Cast<JProperty> fails otherwise. That
                // failure, an empty array reaching First, or any other error makes this branch
                // return null.
                try
                {
                    // Se está leyendo una lista de PreConfiguration
                    JArray jArray = JArray.Load(reader);
                    bool isChanged = false;
                    foreach (JToken token in jArray)
                    {
                        foreach (var property in token.Children().Cast<JProperty>())
                        {
                            if (property.Name == "ProcessID")
                            {
                                Tuple<long, bool> result = GetUniqueProcessID(property.Value.ToString());
                                property.Value = result.Item1;
                                if (result.Item2)
                                {
                                    isChanged = true;
                                }
                            }
                        }
                    }
                    // ToObject uses a default serializer rather than this one, so the converter is
                    // not re-entered.
                    var objectInstance = jArray.ToObject<List<ParserPreConfiguration>>();
                    foreach (ParserPreConfiguration element in objectInstance)
                    {
                        // Entries with no ProcessID in the JSON are null here. Convert.ToInt64
                        // turns a null string into 0, so these entries also get a generated ID.
                        if (element.ProcessID == null)
                        {
                            Tuple<long, bool> result = GetUniqueProcessID(element.ProcessID);
                            element.ProcessID = result.Item1.ToString();
                            if (result.Item2)
                            {
                                isChanged = true;
                            }
                        }
                    }

                    // The flag for the whole list is carried only by the first element, where
                    // GetParserConfiguration reads it.
                    objectInstance.First().IsChanged = isChanged;
                    return objectInstance;
                }
                catch
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Parses the value and reports whether it was replaced. "42" gives (42, false). "0", null,
        /// or text such as "abc" that makes the conversion throw gets the milliseconds since
        /// DateTime.MinValue, flagged true. The one-millisecond sleep spaces out the IDs generated
        /// in one read.
        /// </summary>
        private Tuple<long, bool> GetUniqueProcessID(string value)
        {
            bool isChanged = false;
            long result;
            try
            {
                result = Convert.ToInt64(value);
                if (result == 0)
                {
                    result = (long)(DateTime.Now - DateTime.MinValue).TotalMilliseconds;
                    isChanged = true;
                    Thread.Sleep(1);
                }
            }
            catch
            {
                result = (long)(DateTime.Now - DateTime.MinValue).TotalMilliseconds;
                isChanged = true;
                Thread.Sleep(1);
            }
            return new Tuple<long, bool>(result, isChanged);
        }
    
        /// <summary>
        /// Writing through this converter always throws; ConfigManager's Serialize registers no
        /// converter.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
