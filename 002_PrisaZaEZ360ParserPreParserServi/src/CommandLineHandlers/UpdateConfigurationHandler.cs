/*
 * Applies name/value settings from the command line to the top-level properties of
 * configuration.json beside the executable. Execute parses the second argument into Parameter
 * pairs and reads the file into a JObject. It then overwrites matching properties with values
 * whose JSON type is inferred from the text, and writes the whole object back with indentation.
 * The steps stop early when there are no arguments or no usable file. Any exception along the way
 * is caught and discarded, so nothing is logged for it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using PrisaZa.EZ360Parser.PreParserService.CommandLineParsers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PrisaZa.EZ360Parser.PreParserService.CommandLineHandlers
{
    /// <summary>
    /// One name/value pair taken from the command line, with both parts kept as raw text.
    /// </summary>
    public class Parameter
    {
        public string ParamName { get; set; }
        public string ParamValue { get; set; }
    }

    internal class UpdateConfigurationHandler : ICommandLineHandler
    {
        /// <summary>
        /// The first marker separates pairs and the second separates a name from its value. Neither
        /// contains regex metacharacters, so Regex.Split treats them literally.
        /// </summary>
        private const string ParameterGroupDelimiter = "@@";
        private const string ParameterDelimiter = "::";
        // Beside the program, where ConfigManager reads it, whatever the working directory.
        private static readonly string ConfigFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "configuration.json");

        internal UpdateConfigurationHandler(string serviceName, string[] args)
        {
            ServiceName = serviceName;
            Args = args;
        }

        internal string ServiceName { get; }
        internal string[] Args { get; }


        public void Execute()
        {
            try
            {
                var parameters = GetArguments();
                if (parameters != null)
                {
                    var existingConfig = ReadConfiguration();
                    if (existingConfig != null)
                    {
                        UpdateConfiguration(existingConfig, parameters);
                        SaveConfiguration(existingConfig);
                    }
                }

            }
            catch (Exception)
            {
                // ignored
            }
        }

        private ICollection<Parameter> GetArguments()
        {
            var parameters = new List<Parameter>();

            // Only Args[1] is read. For example, "Port::8080@@Debug::true" splits into
            // "Port::8080" and "Debug::true". With one argument or none, the method returns null
            // and Execute does nothing.
            var propertyGroups =
                Args.Length > 1 ? Regex.Split(Args[1]?.Trim() ?? "", ParameterGroupDelimiter) : null;

            if (propertyGroups == null)
            {
                Log.Warn($"Enter properties in proper format, delimit them with '{ParameterGroupDelimiter}' marker.");
                return null;
            }

            foreach (var property in propertyGroups.Where(p => p != null))
            {
                // Only the first two parts are used, so "a::b::c" gives name "a" and value "b".
                // The group is trimmed but the name is not, so "Port :: 8080" leaves the name
                // "Port " with a trailing space, which matches no property.
                var acomp =
                    Args.Length > 1 ? Regex.Split(property?.Trim() ?? "", ParameterDelimiter) : null;

                // A group with no "::" or with an empty value is reported and skipped, and the
                // remaining groups are still collected.
                if (acomp == null || acomp.Length < 2 || string.IsNullOrEmpty(acomp[1]))
                {
                    Log.Warn($"Enter property name and desired value, delimit them with '{ParameterDelimiter}' marker.");
                }
                else
                {
                    parameters.Add(new Parameter {ParamName = acomp[0], ParamValue = acomp[1]});
                }
            }

            return parameters;
        }

        private static JObject ReadConfiguration()
        {
            JObject json = null;

            // A missing or empty file yields null, so Execute stops without writing. Text that is
            // not a JSON object makes JObject.Parse throw, and Execute swallows that exception.
            if (File.Exists(ConfigFilePath))
            {
                using (var reader = new StreamReader(ConfigFilePath))
                {
                    var content = reader.ReadToEnd();

                    if (!string.IsNullOrEmpty(content))
                    {
                        json = JObject.Parse(content);
                    }
                }
            }
            else
            {
                Log.Warn("No configuration file.");
            }

            return json;
        }

        private static void UpdateConfiguration(JObject json, ICollection<Parameter> parameters)
        {
            foreach (var parameter in parameters)
            {
                // Matching ignores case, so "port" updates "Port". Only top-level properties are
                // searched, and the first match wins.
                var prop = json.Properties().FirstOrDefault(x =>
                    string.Equals(x.Name.ToLowerInvariant(), parameter.ParamName.ToLowerInvariant()));

                if (prop != null)
                {
                    ParseValue(prop, parameter.ParamValue);
                }
                else
                {
                    // An unknown name is only logged; the other parameters are still applied and
                    // the file is still saved.
                    Log.Warn("No such a property in the configuration file.");
                }
            }
        }

        /// <summary>
        /// Type is inferred in order int, float, bool, string, regardless of the property's current
        /// type. "8080" becomes an integer, "1.5" a float, "true" a boolean; float parsing uses
        /// the invariant culture.
        /// </summary>
        private static void ParseValue(JProperty property, string value)
        {
            // Because int is tried first, "3000000000" fails as too large for int and is stored as
            // a float rather than an integer.
            if (int.TryParse(value, out var intResult))
            {
                property.Value = intResult;
            }
            else if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var floatResult))
            {
                property.Value = floatResult;
            }
            else if (bool.TryParse(value, out var boolResult))
            {
                property.Value = boolResult;
            }
            else
            {
                property.Value = value;
            }
        }

        private static void SaveConfiguration(JObject json)
        {
            // The whole file is rewritten from the parsed object, so its original layout is
            // replaced by indented output.
            var output = JsonConvert.SerializeObject(json, Formatting.Indented);
            File.WriteAllText(ConfigFilePath, output);

            Log.Info("Configuration has been updated.");
        }
    }
}
