// SQL Server stand-in (see SqlServerStandIn.cs): the in-memory tables the program's statements
// touch, seeded from a JSON file, with an undo log for explicit transactions and a text dump.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace PrisaZa.Stubs.SqlServer
{
    /// <summary>A row: column name to value (null for SQL NULL), names matched without regard to case.</summary>
    public sealed class Row : Dictionary<string, object>
    {
        public Row() : base(StringComparer.OrdinalIgnoreCase) { }
    }

    public sealed class Table
    {
        public readonly string Name;
        public readonly Column[] Columns;
        public readonly string Identity;
        public readonly List<Row> Rows = new List<Row>();
        private long nextIdentity = 1;

        public Table(string name, string identity, params Column[] columns) { Name = name; Identity = identity; Columns = columns; }

        /// <summary>
        /// A column name the table lacks makes First throw InvalidOperationException here, where
        /// SQL Server reports an invalid column name error.
        /// </summary>
        public SqlType TypeOf(string column) => Columns.First(c => string.Equals(c.Name, column, StringComparison.OrdinalIgnoreCase)).Type;

        /// <summary>Takes the identity value from the row, or gives it the next one.</summary>
        internal void AssignIdentity(Row row)
        {
            if (Identity == null) return;
            // A non-null identity value in the row is kept as given, with no IDENTITY_INSERT check
            // of the kind SQL Server makes, and it can only raise the counter. For example, an
            // explicit 41 makes the next generated value at least 42, and a lower explicit value
            // leaves the counter where it was.
            if (row.TryGetValue(Identity, out var v) && v != null) nextIdentity = Math.Max(nextIdentity, Convert.ToInt64(v) + 1);
            else row[Identity] = nextIdentity++;
        }
    }

    /// <summary>
    /// All tables, under one lock. Changes made inside a client's transaction are recorded so a
    /// rollback can undo them; other connections see them at once (as with NOLOCK).
    /// </summary>
    public sealed class Database
    {
        public const string RawData = "IN._RAWDATA", VideoText = "dbo.TextInformation", EzCameraText = "ezCamera.dbo.TextInformation";

        public readonly object Lock = new object();
        public readonly Dictionary<string, Table> Tables = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);

        private static Column C(string name, SqlType type) => new Column(name, type);

        public Database()
        {
            Add(new Table("Brand.Brands", null, C("BrandID", SqlType.BigInt), C("Name", SqlType.NVarChar)));
            Add(new Table("Register.Models", null, C("ModelID", SqlType.BigInt), C("Name", SqlType.NVarChar)));
            Add(new Table("Controller.Models", null, C("ModelID", SqlType.BigInt), C("Name", SqlType.NVarChar)));
            Add(new Table("Location.Locations", null, C("LocationID", SqlType.BigInt), C("LocationGUID", SqlType.Guid), C("BrandID", SqlType.BigInt),
                C("Name", SqlType.NVarChar), C("DisplayAs", SqlType.NVarChar), C("UTC", SqlType.SmallInt), C("Status", SqlType.NVarChar),
                C("CountryCode", SqlType.NVarChar), C("LanguageCode", SqlType.NVarChar), C("CurrencyCode", SqlType.NVarChar)));
            Add(new Table("Location.Controllers", null, C("ControllerID", SqlType.BigInt), C("ControllerGUID", SqlType.Guid), C("LocationID", SqlType.BigInt),
                C("ModelID", SqlType.BigInt), C("Name", SqlType.NVarChar), C("ControllerInterfaceURL", SqlType.NVarChar), C("Status", SqlType.NVarChar)));
            Add(new Table("Register.Registers", null, C("RegisterID", SqlType.BigInt), C("RegisterGUID", SqlType.Guid), C("ControllerID", SqlType.BigInt),
                C("ModelID", SqlType.BigInt), C("Name", SqlType.NVarChar), C("Number", SqlType.Int), C("CameraID", SqlType.BigInt), C("Status", SqlType.NVarChar)));
            Add(new Table("Camera.Cameras", null, C("CameraID", SqlType.BigInt), C("Number", SqlType.SmallInt), C("VideoHQ", SqlType.Bit),
                C("VideoLQ", SqlType.Bit), C("Status", SqlType.NVarChar)));
            Add(new Table(RawData, "INRawDataID", C("INRawDataID", SqlType.BigInt), C("Data", SqlType.NVarChar), C("UTC", SqlType.SmallInt),
                C("CreatedOn", SqlType.DateTime), C("Type", SqlType.NVarChar), C("Source", SqlType.NVarChar), C("Status", SqlType.Int),
                C("ProcessID", SqlType.BigInt), C("IsSent", SqlType.Bit), C("ModifiedBy", SqlType.BigInt), C("ModifiedOn", SqlType.DateTime)));
            foreach (var name in new[] { VideoText, EzCameraText })
                Add(new Table(name, "IdTextInformation", C("IdTextInformation", SqlType.BigInt), C("IdTextDate", SqlType.DateTime), C("IdPos", SqlType.Guid),
                    C("CameraID", SqlType.SmallInt), C("Message", SqlType.NVarChar), C("Command", SqlType.NVarChar)));
            Add(new Table("master.sys.databases", null, C("name", SqlType.NVarChar), C("is_broker_enabled", SqlType.Bit)));
        }

        private void Add(Table t) => Tables.Add(t.Name, t);

        public Table this[string name] => Tables[name];

        /// <summary>
        /// Seed file: an object whose keys are table names as listed above, each an array of rows
        /// (objects of column values). Missing columns are NULL; identity columns may be left out.
        /// </summary>
        public void Seed(string path)
        {
            var root = JObject.Parse(File.ReadAllText(path));
            foreach (var property in root.Properties())
            {
                if (!Tables.TryGetValue(property.Name, out var table))
                    throw new InvalidDataException($"Seed: unknown table '{property.Name}'. Known: {string.Join(", ", Tables.Keys)}.");
                foreach (JObject item in property.Value)
                {
                    var row = new Row();
                    foreach (var c in table.Columns) row[c.Name] = null;
                    foreach (var p in item.Properties())
                    {
                        var column = table.Columns.FirstOrDefault(c => string.Equals(c.Name, p.Name, StringComparison.OrdinalIgnoreCase))
                            ?? throw new InvalidDataException($"Seed: table {table.Name} has no column '{p.Name}'.");
                        row[column.Name] = Convert(column.Type, p.Value.Type == JTokenType.Null ? null : ((JValue)p.Value).Value);
                    }
                    table.AssignIdentity(row);
                    table.Rows.Add(row);
                }
            }
        }

        /// <summary>Turns a seed or parameter value into the column's type (datetime precision applied).</summary>
        public static object Convert(SqlType type, object value)
        {
            if (value == null || value is DBNull) return null;
            switch (type)
            {
                case SqlType.BigInt: return System.Convert.ToInt64(value);
                case SqlType.Int: return System.Convert.ToInt32(value);
                case SqlType.SmallInt: return System.Convert.ToInt16(value);
                // Any other string, such as "2" or "yes", becomes false here, while SQL Server
                // turns a nonzero numeric string into 1 and rejects text other than TRUE or FALSE.
                case SqlType.Bit: return value is string s ? s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) : System.Convert.ToBoolean(value);
                case SqlType.Guid: return value is Guid g ? g : Guid.Parse(value.ToString());
                case SqlType.DateTime:
                    {
                        // No range check is made, so dates before 1753, which SQL Server's
                        // datetime cannot hold, are kept here as they are.
                        var d = value is DateTime dt ? dt : DateTime.Parse(value.ToString(), System.Globalization.CultureInfo.InvariantCulture);
                        var units = Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                        return DateTime.SpecifyKind(d.Date.AddTicks((long)(units * TimeSpan.TicksPerSecond / 300)), DateTimeKind.Unspecified);
                    }
                default: return System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>The rows of IN._RAWDATA (with Status/ProcessID/IsSent) and of both TextInformation tables.</summary>
        public string Dump()
        {
            lock (Lock)
            {
                var text = new StringBuilder();
                text.AppendLine($"-- {DateTime.UtcNow:yyyy-MM-dd HH:mm:ss} UTC");
                DumpTable(text, this[RawData], "INRawDataID", "Status", "ProcessID", "IsSent", "ModifiedBy", "ModifiedOn", "Type", "Source", "UTC", "CreatedOn", "Data");
                DumpTable(text, this[VideoText], "IdTextInformation", "IdTextDate", "IdPos", "CameraID", "Command", "Message");
                DumpTable(text, this[EzCameraText], "IdTextInformation", "IdTextDate", "IdPos", "CameraID", "Command", "Message");
                return text.ToString();
            }
        }

        private static void DumpTable(StringBuilder text, Table table, params string[] columns)
        {
            text.AppendLine($"[{table.Name}] {table.Rows.Count} row(s)");
            foreach (var row in table.Rows)
            {
                text.Append("  ");
                text.AppendLine(string.Join(" | ", columns.Select(c => $"{c}={Show(row[c], c == "Data" ? 60 : 200)}")));
            }
        }

        private static string Show(object v, int max)
        {
            if (v == null) return "NULL";
            if (v is DateTime d) return d.ToString("yyyy-MM-dd HH:mm:ss.fff");
            if (v is bool b) return b ? "1" : "0";
            var s = v.ToString().Replace("\r", "\\r").Replace("\n", "\\n");
            return s.Length > max ? s.Substring(0, max) + "…" : s;
        }
    }

    /// <summary>One connection's open transaction: how to undo what it changed.</summary>
    internal sealed class Transaction
    {
        private readonly List<Action> undo = new List<Action>();
        public void Record(Action action) => undo.Add(action);
        public void Rollback() { for (var i = undo.Count - 1; i >= 0; i--) undo[i](); undo.Clear(); }
    }
}
