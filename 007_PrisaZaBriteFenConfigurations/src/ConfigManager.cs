/*
 * Loads, repairs and saves the parser and pre-parser JSON configuration kept in configuration.json
 * beside the executing assembly. GetParserConfiguration and GetPreParserConfiguration read through
 * the parameterless Deserialize, which registers QuestionMarkConverter. That converter replaces
 * missing, zero or non-numeric ProcessID values and raises an IsChanged flag, and when the flag is
 * raised the repaired data is written straight back with Save. Parser entries are then either
 * completed from a leading general entry or corrected one by one. Verify fills properties marked
 * with VerifyAttribute with their defaults by reflection.
 */
using PrisaZa.BriteFen.Objects.Configurations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Serialization;
using System.Diagnostics;
using System.Data.SqlClient;

namespace PrisaZa.BriteFen.Configurations
{
    public static class ConfigManager
    {
        #region Properties
      
        /// <summary>
        /// Folder of the executing assembly. Save, Load and Deserialize combine file names with it,
        /// so they do not depend on the process working directory.
        /// </summary>
        private static string AssemblyDirectory
        {
            get
            {
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Any exception is swallowed and an empty list returned, so callers cannot tell a failure
        /// from an empty configuration. Such exceptions include a missing file, an empty array
        /// (First throws) or a null list from the converter.
        /// </summary>
        public static List<ParserConfiguration> GetParserConfiguration()
        {
            try
            {
                List<ParserPreConfiguration> preConfigurationList = Deserialize<List<ParserPreConfiguration>>();

                // The converter stores the ProcessID-changed flag only on the first element.
                // Saving here, before any merge, writes the raw entries with their generated IDs,
                // the general entry included.
                if (preConfigurationList.First().IsChanged)
                {
                    CreateParserConfigurationFile(preConfigurationList);
                }

                // A leading general entry is a template. It is left out of the result and the
                // others are completed from it, so three entries with a general first one give a
                // two-item list.
                if (preConfigurationList[0].IsGeneralConfiguration == true)
                {
                    return MergeConfigsWithGeneral(preConfigurationList);
                }

                return CorrectConfigurations(preConfigurationList);
            }
            catch(Exception)
            {
                return new List<ParserConfiguration>();
            }
        }

        /// <summary>
        /// Used when there is no general entry: each entry runs its own Correct in place and is
        /// returned as a ParserConfiguration, in file order.
        /// </summary>
        private static List<ParserConfiguration> CorrectConfigurations(List<ParserPreConfiguration> preConfigurationList)
        {
            List<ParserConfiguration> result = new List<ParserConfiguration>();
            foreach (ParserPreConfiguration preConfig in preConfigurationList)
            {
                preConfig.Correct();
                result.Add(preConfig);
            }

            return result;
        }

        /// <summary>
        /// Later entries are modified in place by CompleteFromGeneral, so the caller's list changes
        /// too. A one-item list yields an empty result.
        /// </summary>
        private static List<ParserConfiguration> MergeConfigsWithGeneral(List<ParserPreConfiguration> preConfigurationList)
        {
            List<ParserConfiguration> result = new List<ParserConfiguration>();
            ParserPreConfiguration generalConfig = preConfigurationList[0];
            for (int i = 1; i < preConfigurationList.Count; i++)
            {
                preConfigurationList[i].CompleteFromGeneral(generalConfig);
                result.Add(preConfigurationList[i]);
            }

            return result;
        }

        /// <summary>
        /// Keeps one enabled notification per pair of archive server (DataSource of
        /// ArchiveConnectionString) and Type, and the first configuration to supply a pair wins. If
        /// two configurations use server db01 and both enable the same Type, only the first element
        /// is kept. Each kept element is modified: its ConnectionStringInfo is set to its own
        /// configuration's builder.
        /// </summary>
        public static List<DBNotificationElement> GetNotificationsList(List<ParserConfiguration> configurations)
        {
            List<DBNotificationElement> result = new List<DBNotificationElement>();
            foreach (ParserConfiguration config in configurations)
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(config.DBConnections.ArchiveConnectionString);
                foreach (DBNotificationElement elem in config.DBNotifications)
                {
                    if (elem.Enabled && !result.Any(x =>  x.ConnectionStringInfo.DataSource == builder.DataSource && x.Type == elem.Type))
                    {
                        elem.ConnectionStringInfo = builder;
                        result.Add(elem);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// If the converter generated a ProcessID, the object is saved back and its flag cleared,
        /// so the returned object reports no pending change.
        /// </summary>
        public static PreParserConfiguration GetPreParserConfiguration()
        {
            PreParserConfiguration result = Deserialize<PreParserConfiguration>();
            if (result.IsChanged)
            {
                Save(result, ConfigFile.CONFIGURATION_FILE_NAME);
                result.IsChanged = false;
            }

            return result;
        }

        /// <summary>
        /// Reads a file by the path as given, without the assembly directory, error handler or
        /// QuestionMarkConverter. ProcessIDs are therefore left as written, and JSON errors
        /// propagate. A top-level array gives one entry per element; any other token gives a single
        /// entry.
        /// </summary>
        public static List<ParserPreConfiguration> ReadConfiguration(string fileName, bool initializeObjects  = true)
        {
            List<ParserPreConfiguration> result = new List<ParserPreConfiguration>();
            using (JsonTextReader reader = new JsonTextReader(new StreamReader(fileName)))
            {
                JToken token = JToken.Load(reader);
                ParserPreConfiguration configuration;
                if (token.Type == JTokenType.Array)
                {
                    var enumerableParsers = token.Children();
                    foreach (var element in enumerableParsers)
                    {
                        configuration = new ParserPreConfiguration(initializeObjects);
                        // PopulateObject fills a freshly constructed instance, so members absent
                        // from the JSON keep what the constructor set for initializeObjects.
                        JsonConvert.PopulateObject(element.ToString(), configuration);
                        result.Add(configuration);
                    }

                    return result;
                }

                // Not an array: the file is read again as text and populated as one object.
                string json = string.Empty;
                using (StreamReader r = new StreamReader(fileName))
                {
                    json = r.ReadToEnd();
                }

                configuration = new ParserPreConfiguration(initializeObjects);
                JsonConvert.PopulateObject(json, configuration);
                result.Add(configuration);
            }

            return result;
        }

        public static void CreateParserConfigurationFile(List<ParserPreConfiguration> configList)
        {
            Save(configList, ConfigFile.CONFIGURATION_FILE_NAME);
        }

        /// <summary>
        /// Only absolute paths are accepted; a relative one such as cfg\parsers.json throws
        /// DirectoryNotFoundException before anything is written.
        /// </summary>
        public static void CreateParserConfigurationFile(List<ParserPreConfiguration> configList, string fullPath)
        {
            if (Path.IsPathRooted(fullPath))
            {
                Serialize(configList, fullPath);
            }
            else
            {
                throw new DirectoryNotFoundException("Invalid path.");
            }
        }

        /// <summary>
        /// Save an instance of type {T} to configuration file.
        /// </summary>
        /// <typeparam name="T">Type of instance to save.</typeparam>
        /// <param name="instance">Instance to save.</param>
        public static void Save<T>(T instance)
        {
            // Both supported types map to the same configuration.json, so saving one replaces the
            // other; any other type throws NotSupportedException.
            Type T1 = typeof(T);
            if (T1 == typeof(ParserConfiguration))
            {
                Save(instance, ConfigFile.CONFIGURATION_FILE_NAME);
            }
            else if (T1 == typeof(PreParserConfiguration))
            {
                Save(instance, ConfigFile.CONFIGURATION_FILE_NAME);
            }
            else
            {
                throw new NotSupportedException(string.Format("Not supported: {0}.", T1));
            }
        }

        public static void Save<T>(T instance, string fileName)
        {
            // Path.Combine returns fileName unchanged when it is already rooted; otherwise the
            // file lands in the assembly directory.
            string filePath = Path.Combine(AssemblyDirectory, fileName);

            Serialize(instance, filePath);
        }

        /// <summary>
        /// Load an instance of type {T} from configuration file.
        /// </summary>
        /// <typeparam name="T">Type of instance to load.</typeparam>
        /// <returns>Instance to load.</returns>
        public static T Load<T>(string fileName)
        {
            // Unlike the parameterless Deserialize, this read has no converter or error handler,
            // so malformed JSON throws.
            return Deserialize<T>(Path.Combine(AssemblyDirectory, fileName));
        }

        /// <summary>
        /// Start a notepad process with the configuration file opened.
        /// </summary>
        public static void ShowConfigFile()
        {
            // The file name is passed unqualified, so Notepad resolves it against the current
            // working directory, not AssemblyDirectory.
            var process = new Process
            {
                StartInfo = new ProcessStartInfo()
                {
                    FileName = "Notepad",
                    Arguments = ConfigFile.CONFIGURATION_FILE_NAME,
                    WindowStyle = ProcessWindowStyle.Normal
                }
            };
            process.Start();
        }

        /// <summary>
        /// Verify that all the variables that are labeled as necessary are initialized.
        /// If it doesn't, initialize with default value.
        /// </summary>
        public static bool Verify(object o)
        {
            // Returns true when any property value was replaced, which tells the caller to save.
            bool RequiresSave = false;

            if (o == null) { throw new ArgumentNullException(); }

            foreach(PropertyInfo prop in o.GetType().GetProperties())
            {
                object[] attributes = prop.GetCustomAttributes(typeof(VerifyAttribute), true);

                if (attributes.Length > 0)
                {
                    // Only the first VerifyAttribute on a property is used, and properties not
                    // marked Necessary are skipped.
                    VerifyAttribute vAttribute = (VerifyAttribute)attributes[0];
                    if (vAttribute.Necessary)
                    {
                        Type type = prop.PropertyType; 
                        object assignedValue = prop.GetValue(o, null);
                        if (assignedValue == null)
                        {
                            object conversion = Convert.ChangeType(vAttribute.Default, type);
                            prop.SetValue(o, conversion);
                            RequiresSave = true;
                        }
                        else
                        {
                            // El objeto no es nulo, se verifica el valor a partir de los valores no soportados
                            foreach(object notSupportedValue in vAttribute.NotSupportedValues)
                            {
                                // Enum values are compared by parsing the attribute's values
                                // case-insensitively into the enum type; the casts require
                                // NotSupportedValues and Default to be strings.
                                if (type.IsEnum)
                                {
                                    var notSuppEnum = Enum.Parse(type, (string)notSupportedValue, true);
                                    if (assignedValue.Equals(notSuppEnum))
                                    {
                                        var defEnum = Enum.Parse(type, (string)vAttribute.Default, true);
                                        prop.SetValue(o, defEnum);
                                        RequiresSave = true;
                                        break; // Se cambió el valor y no es necesario seguir aplicando lo mismo                                                                                                     
                                    }
                                }
                                else
                                {
                                    // Example: an int property holding 0, with NotSupportedValues
                                    // {0} and Default 5, converts 0, finds it equal, sets the
                                    // property to 5 and returns true.
                                    object notSuppConv = Convert.ChangeType(notSupportedValue, type);

                                    if (assignedValue.Equals(notSuppConv))
                                    {
                                        object defaultConv = Convert.ChangeType(vAttribute.Default, type);
                                        prop.SetValue(o, defaultConv);
                                        RequiresSave = true;
                                        break; // Se cambió el valor y no es necesario seguir aplicando lo mismo
                                    }
                                }                                
                            }
                        }
                    }
                }
            }

            return RequiresSave;
        }

        /// <summary>
        /// Overwrites any existing file content with indented JSON; no converter is registered
        /// here.
        /// </summary>
        private static void Serialize<T>(T instance, string filePath)
        {
            using (StreamWriter writer = new StreamWriter(filePath))
            {
                string json = JsonConvert.SerializeObject(instance, Formatting.Indented);
                writer.Write(json);
            }
        }

        /// <summary>
        /// The Error handler marks every deserialization error as handled, so faulty members are
        /// skipped instead of failing the whole read. QuestionMarkConverter handles the two
        /// configuration types.
        /// </summary>
        private static T Deserialize<T>()
        {
            T instance = default(T);
            using (StreamReader r = new StreamReader(Path.Combine(AssemblyDirectory, ConfigFile.CONFIGURATION_FILE_NAME)))
            {
                string json = r.ReadToEnd();

                JsonSerializerSettings settings = new JsonSerializerSettings();
                settings.Error =
                    (object sender, Newtonsoft.Json.Serialization.ErrorEventArgs args) =>
                    {
                        args.ErrorContext.Handled = true;
                    };

                settings.Converters.Add(new QuestionMarkConverter(new Type[] { typeof(PreParserConfiguration), typeof(List<ParserPreConfiguration>) }));
                instance = JsonConvert.DeserializeObject<T>(json, settings);
            }

            return instance;
        }

        private static T Deserialize<T>(string filePath)
        {
            T instance = default(T);
            using (StreamReader r = new StreamReader(filePath))
            {
                instance = JsonConvert.DeserializeObject<T>(r.ReadToEnd());
            }

            return instance;
        }

        #endregion
    }
}
