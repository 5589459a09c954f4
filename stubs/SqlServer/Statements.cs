// SQL Server stand-in (see SqlServerStandIn.cs): the statements the program sends on its way,
// recognised by their text as 008 (and 006's broker check) write it, each carried out on the
// in-memory tables with its real effect and result shape. A text not listed here is answered
// with a SQL error naming it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PrisaZa.Stubs.SqlServer
{
    /// <summary>A result set (Columns set) or a row count (Columns null) of one statement.</summary>
    internal sealed class Result
    {
        public Column[] Columns;
        public List<object[]> Rows = new List<object[]>();
        public ushort Command;
        public long Count;
    }

    /// <summary>Thrown for a SQL error the client should see.</summary>
    internal sealed class SqlError : Exception
    {
        public SqlError(string message) : base(message) { }
    }

    /// <summary>One statement being carried out: its parameters, results and changes.</summary>
    internal sealed class Exec
    {
        public Database Db;
        public Transaction Transaction;
        public Dictionary<string, object> Parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public List<Result> Results = new List<Result>();
        public bool Changed;

        public object P(string name)
        {
            // A missing parameter is reported only when a statement first reads it, so changes
            // that statement already made can stay in place. SQL Server checks parameters before
            // it runs anything.
            if (!Parameters.TryGetValue(name, out var value)) throw new SqlError($"Must declare the scalar variable \"{name}\".");
            return value;
        }

        public void Set(Row row, string column, object value)
        {
            var old = row[column];
            Transaction?.Record(() => row[column] = old);
            row[column] = value;
            Changed = true;
        }

        public void Insert(Table table, Row row)
        {
            foreach (var c in table.Columns) if (!row.ContainsKey(c.Name)) row[c.Name] = null;
            table.AssignIdentity(row);
            table.Rows.Add(row);
            Transaction?.Record(() => table.Rows.Remove(row));
            Changed = true;
        }

        public Result Select(params Column[] columns)
        {
            var r = new Result { Columns = columns, Command = TokenWriter.CmdSelect };
            Results.Add(r);
            return r;
        }

        public void Count(ushort command, long count) => Results.Add(new Result { Command = command, Count = count });
    }

    internal static class Statements
    {
        public static string Normalize(string sql) => Regex.Replace(sql ?? "", @"\s+", " ").Trim();

        /// <summary>Carries out one statement; throws SqlError for an unknown one.</summary>
        public static void Run(string sql, Exec exec)
        {
            // Statements are looked up by their whole text after whitespace is collapsed, and the
            // lookup is case-sensitive. A change of letter case, a comment or another parameter
            // name makes a text unknown even where SQL Server would run it, and two known
            // statements sent in one batch are unknown together.
            var key = Normalize(sql);
            if (!Known.TryGetValue(key, out var handler))
                throw new SqlError("SQL Server stand-in: unknown statement: " + (key.Length > 400 ? key.Substring(0, 400) + "…" : key));
            handler(exec);
        }

        // Whitespace-normalised statement texts, exactly as the callers write them.
        private static readonly Dictionary<string, Action<Exec>> Known = new Dictionary<string, Action<Exec>>
        {
            { "SELECT [BrandID] AS [ID] , [Name] FROM [Brand].[Brands] WITH(nolock) ORDER BY [BrandID] ASC;", Brands },
            { "SELECT [ModelID] AS [ID] , [Name] FROM [Register].[Models] with(nolock);", RegisterModels },
            { "SELECT [ModelID] AS [ID] , [Name] FROM [Controller].[Models] with(nolock);", ControllerModels },
            { "SELECT TOP( 1 ) [LocationID] AS [ID] , [LocationGUID] AS [GUID] , [BrandID] , [Name] , [DisplayAs] , '' AS [Identification] , [UTC] , [Status] , UPPER( ISNULL( [CountryCode], 'US' ) ) AS [CountryCode] , UPPER( ISNULL( [LanguageCode], 'EN-US' ) ) AS [LanguageCode] , UPPER( ISNULL( [CurrencyCode], 'USD' ) ) AS [CurrencyCode] , '' AS [TimezoneName] FROM [Location].[Locations] WITH(nolock) WHERE [Status] <> 'N' ORDER BY LocationID;", FirstLocation },
            { "SELECT [ControllerID] AS [ID] , [ControllerGUID] AS [GUID] , [LocationID] , [ModelID] , [Name] , CASE WHEN LEN( ISNULL([ControllerInterfaceURL], '') ) > 1 AND RIGHT( ISNULL([ControllerInterfaceURL], ''), 1 ) <> '/' THEN ISNULL([ControllerInterfaceURL], '') + '/' ELSE ISNULL([ControllerInterfaceURL], '') END as ControllerInterfaceURL FROM [Location].[Controllers] WITH(nolock) WHERE LocationID IN ( SELECT TOP (1) LocationID FROM [Location].[Locations] WITH(nolock) WHERE [Status] <> 'N' ORDER BY LocationID ) AND [Status] <> 'N';", ControllersOfFirstLocation },
            { "SELECT R.[RegisterID] AS [ID] , R.[RegisterGUID] AS [GUID] , R.[ControllerID] , R.[ModelID] , R.[Name] , R.[Number] , ISNULL(C.[Number], -1) as CameraNumber , ISNULL(C.[VideoHQ], 0) as VideoHQ , ISNULL(C.[VideoLQ], 0) as VideoLQ , ISNULL(R.[CameraID], -1) as CameraID FROM [Register].[Registers] R WITH(nolock) LEFT OUTER JOIN Camera.Cameras C WITH(nolock) ON R.CameraID = C.CameraID WHERE R.[ControllerID] = @ID AND R.[Status] <> 'N';", RegistersOfController },
            { "SELECT [CameraID] AS [ID] ,[Number] ,[VideoHQ] ,[VideoLQ] FROM [Camera].[Cameras] WITH(nolock) WHERE [Status] <> 'N' ORDER BY [CameraID] ASC", Cameras },
            { "SELECT TOP ( 1 ) [INRawDataID] AS [ID] , [Data] AS [Body] , [UTC] AS [UTC] , [CreatedOn] AS [UTCTime] , [Type] AS [DataType] , [Source] AS [Source] , DATEADD( minute, [UTC], [CreatedOn] ) AS [LocalTime] FROM [IN].[_RAWDATA] WITH(nolock) WHERE ISNULL( [Status], 0 ) IN (0, 3012) ORDER BY [INRawDataID] ASC;", FirstMessage },
            { "UPDATE [IN].[_RAWDATA] SET [Status] = @STATUS, [ProcessID] = @ProcessID WHERE [INRawDataID] = @ID;", UpdateMessageStatus },
            { "IF EXISTS ( SELECT 1 FROM [IN].[_RAWDATA] WTH(nolock) WHERE [ProcessID] IS NOT NULL AND [Status] IN ( 0, 1 ) AND [IsSent] IS NULL ) BEGIN UPDATE [IN].[_RAWDATA] SET [ProcessID] = NULL , [Status] = NULL , [ModifiedBy] = @ProcessID , [ModifiedOn] = GETUTCDATE() WHERE [ProcessID] IS NOT NULL AND [Status] IN ( 0, 1 ) AND [IsSent] IS NULL END", VerifyLocalMessages },
            { "SELECT TOP( 1 ) [is_broker_enabled] FROM [master].[sys].[databases] WHERE [name] = PARSENAME( @Database, 1 ) ;", BrokerEnabled },
            { "UPDATE [IN].[_RAWDATA] SET [ProcessID] = @ProcessID , [Status] = 0 OUTPUT [DELETED].[INRawDataID] AS [ID] , [DELETED].[Data] AS [Body] , [DELETED].[UTC] AS [UTC] , [DELETED].[CreatedOn] AS [UTCTime] , [DELETED].[Type] AS [DataType] , [DELETED].[Source] AS [Source] , DATEADD( minute, [DELETED].[UTC], [DELETED].[CreatedOn] ) AS [LocalTime] WHERE [INRawDataID] IN ( SELECT TOP( @Rows ) [INRawDataID] FROM [IN].[_RAWDATA] WITH(nolock) WHERE ISNULL( [Status], 0 ) IN (0, 3012) ORDER BY [INRawDataID] ASC );", GetLocalMessages },
            { "UPDATE [IN].[_RAWDATA] SET [Status] = [M].[Status] , [ModifiedBy] = @ProcessID , [ModifiedOn] = GETUTCDATE() FROM [IN].[_RAWDATA] AS [T] WITH(nolock) INNER JOIN @Messages AS [M] ON [M].[ID] = [T].[INRawDataID];", UpdateLocalMessages },
            { "UPDATE [IN].[_RAWDATA] SET [IsSent] = 1 , [ModifiedBy] = @ProcessID , [ModifiedOn] = GETUTCDATE() FROM [IN].[_RAWDATA] AS [T] WITH(nolock) INNER JOIN @Keys AS [K] ON [K].[ID] = [T].[INRawDataID] WHERE [K].[ID] != -1;", UpdateLocalMessagesAsSent },
            { "UPDATE [IN].[_RAWDATA] SET [ProcessID] = @ProcessID OUTPUT [DELETED].[INRawDataID] AS [ID] , [DELETED].[Data] AS [Body] , [DELETED].[UTC] AS [UTC] , [DELETED].[CreatedOn] AS [UTCTime] , [DELETED].[Type] AS [DataType] , [DELETED].[Source] AS [Source] , DATEADD( minute, [DELETED].[UTC], [DELETED].[CreatedOn] ) AS [LocalTime] WHERE datediff(day, DATEADD( minute, [UTC], [CreatedOn] ), @lastActionDate) = 0 AND datediff(month, DATEADD( minute, [UTC], [CreatedOn] ), @lastActionDate) = 0 AND datediff(year, DATEADD( minute, [UTC], [CreatedOn] ), @lastActionDate) = 0 AND DATEADD( minute, [UTC], [CreatedOn] ) < @lastActionDate", MessagesForReopenCheck },
            { "UPDATE [IN].[_RAWDATA] SET [ProcessID] = @ProcessID OUTPUT [DELETED].[INRawDataID] AS [ID] , [DELETED].[Data] AS [Body] , [DELETED].[UTC] AS [UTC] , [DELETED].[CreatedOn] AS [UTCTime] , [DELETED].[Type] AS [DataType] , [DELETED].[Source] AS [Source] , DATEADD( minute, [DELETED].[UTC], [DELETED].[CreatedOn] ) AS [LocalTime] WHERE [INRawDataID] IN ( SELECT TOP( 1 ) [INRawDataID] FROM [IN].[_RAWDATA] WITH(nolock) WHERE [Status] = 1 AND [Data] like '<GNDData>%' ORDER BY [CreatedOn] DESC );", LastGndMessage },
            { "UPDATE [IN].[_RAWDATA] SET [ProcessID] = @ProcessID OUTPUT [DELETED].[INRawDataID] AS [ID] , [DELETED].[Data] AS [Body] , [DELETED].[UTC] AS [UTC] , [DELETED].[CreatedOn] AS [UTCTime] , [DELETED].[Type] AS [DataType] , [DELETED].[Source] AS [Source] , DATEADD( minute, [DELETED].[UTC], [DELETED].[CreatedOn] ) AS [LocalTime] WHERE ([Status] = 1 OR [Status] = 5) AND ([Data] like '<SpyMessage%' OR [Data] like '_<SpyMessage%') AND [CreatedOn] > @LastActionDate", HistoricalMessagesGnd },
            { "UPDATE [IN].[_RAWDATA] SET [ProcessID] = @ProcessID OUTPUT [DELETED].[INRawDataID] AS [ID] , [DELETED].[Data] AS [Body] , [DELETED].[UTC] AS [UTC] , [DELETED].[CreatedOn] AS [UTCTime] , [DELETED].[Type] AS [DataType] , [DELETED].[Source] AS [Source] , DATEADD( minute, [DELETED].[UTC], [DELETED].[CreatedOn] ) AS [LocalTime] WHERE ([Status] = 1 OR [Status] = 5) AND [Data] like '<SpyMessage%' AND DATEDIFF(hour, [CreatedOn], GETUTCDATE()) < @PastHours", HistoricalMessagesNoGnd },
            { "MERGE INTO [dbo].[TextInformation] AS [TI] USING @TextInfoParams as [T] ON [TI].[IdTextDate] = [T].[TrnRTCDate] AND [TI].[IdPos] = [T].[RegisterID] AND [TI].[CameraID] = [T].[CameraNo] AND [TI].[Command] = [T].[Mode] AND LEFT( LTRIM( [TI].[Message] ), 70 ) = LEFT( LTRIM( [T].[Line] ), 70 ) WHEN MATCHED THEN UPDATE SET [Message] = [T].[Line] WHEN NOT MATCHED THEN INSERT ( [IdTextDate] ,[IdPos] ,[CameraId] ,[Message] ,[Command] ) VALUES ( [TrnRTCDate] ,[RegisterID] ,[CameraNo] ,[Line] ,[Mode] );", VideoTextOverlay },
            { "SELECT TOP 1 @ID = [IdTextInformation] FROM [ezCamera].[dbo].[TextInformation] WITH(NOLOCK) WHERE [IdTextDate] = @Videodatetime AND [IdPos] = @RegisterGUID AND [CameraID] = @CameraNumber AND [Command] = 't' AND LEFT( LTRIM( [Message] ), 70 ) = LEFT( LTRIM( @Receipt ), 70 ); IF @ID IS NULL BEGIN INSERT INTO [ezCamera].[dbo].[TextInformation] ( [IdTextDate] , [IdPos] , [CameraId] , [Message] , [Command] ) VALUES ( @Videodatetime , @RegisterGUID , @CameraNumber , @Receipt , 't' ) END ELSE BEGIN UPDATE [ezCamera].[dbo].[TextInformation] SET [Message] = @Receipt WHERE [IdTextInformation] = @ID END;", EzCameraTextOverlay },
            { "SELECT TOP 1 @ID = [IdTextInformation] FROM [ezCamera].[dbo].[TextInformation] WITH(NOLOCK) WHERE [IdTextDate] = @Videodatetime AND [IdPos] = @RegisterGUID AND [CameraID] = @CameraNumber AND [Command] = @Mode AND LEFT( LTRIM( [Message] ), 70 ) = LEFT( LTRIM( @Receipt ), 70 ); IF @ID IS NULL BEGIN INSERT INTO [ezCamera].[dbo].[TextInformation] ( [IdTextDate] , [IdPos] , [CameraId] , [Message] , [Command] ) VALUES ( @Videodatetime , @RegisterGUID , @CameraNumber , @Receipt , @Mode ) END ELSE BEGIN UPDATE [ezCamera].[dbo].[TextInformation] SET [Message] = @Receipt WHERE [IdTextInformation] = @ID END;", EzCameraLocalTextOverlay },
        };

        #region Helpers
        private static Column C(string name, SqlType type) => new Column(name, type);

        private static bool Active(Row row) => row["Status"] is string s && !SqlEquals(s, "N");

        /// <summary>Equality of two strings as a case-insensitive collation compares them (trailing spaces ignored, NULL never equal).</summary>
        private static bool SqlEquals(string a, string b) =>
            a != null && b != null && string.Equals(a.TrimEnd(' '), b.TrimEnd(' '), StringComparison.OrdinalIgnoreCase);

        private static bool Like(object value, string prefix, int skip = 0) =>
            value is string s && s.Length >= skip + prefix.Length && string.Compare(s, skip, prefix, 0, prefix.Length, StringComparison.OrdinalIgnoreCase) == 0;

        /// <summary>LEFT( LTRIM( s ), 70 ).</summary>
        private static string Left70(object value)
        {
            if (!(value is string s)) return null;
            s = s.TrimStart(' ');
            return s.Length > 70 ? s.Substring(0, 70) : s;
        }

        private static int? Int(object value) => value == null ? (int?)null : Convert.ToInt32(value);

        private static DateTime? LocalTime(Row row) =>
            row["CreatedOn"] is DateTime created && row["UTC"] != null ? created.AddMinutes(Convert.ToInt32(row["UTC"])) : (DateTime?)null;

        private static int DiffDays(DateTime a, DateTime b) => (int)(b.Date - a.Date).TotalDays;
        private static int DiffMonths(DateTime a, DateTime b) => (b.Year - a.Year) * 12 + b.Month - a.Month;
        private static int DiffHours(DateTime a, DateTime b) =>
            (int)((b.Date.AddHours(b.Hour) - a.Date.AddHours(a.Hour)).TotalHours);

        private static DateTime UtcNow() => (DateTime)Database.Convert(SqlType.DateTime, DateTime.UtcNow);

        /// <summary>The message shape M: ID, Body, UTC, UTCTime, DataType, Source, LocalTime.</summary>
        private static Result Messages(Exec e) => e.Select(C("ID", SqlType.BigInt), C("Body", SqlType.NVarChar), C("UTC", SqlType.SmallInt),
            C("UTCTime", SqlType.DateTime), C("DataType", SqlType.NVarChar), C("Source", SqlType.NVarChar), C("LocalTime", SqlType.DateTime));

        private static object[] Message(Row r) =>
            new object[] { r["INRawDataID"], r["Data"], r["UTC"], r["CreatedOn"], r["Type"], r["Source"], LocalTime(r) };

        /// <summary>UPDATE [IN].[_RAWDATA] SET [ProcessID] = @ProcessID OUTPUT DELETED.… for the given rows.</summary>
        private static void ClaimAndOutput(Exec e, IEnumerable<Row> rows, bool statusZero)
        {
            var output = Messages(e);
            output.Command = TokenWriter.CmdUpdate;
            var processId = e.P("@ProcessID");
            foreach (var row in rows.ToList())
            {
                output.Rows.Add(Message(row));
                e.Set(row, "ProcessID", processId);
                if (statusZero) e.Set(row, "Status", 0);
            }
            output.Count = output.Rows.Count;
        }

        private static IEnumerable<Row> RawData(Exec e) => e.Db[Database.RawData].Rows.OrderBy(r => (long)r["INRawDataID"]);
        #endregion

        #region Objects
        private static void IdAndName(Exec e, string table, string idColumn, bool ordered)
        {
            var result = e.Select(C("ID", SqlType.BigInt), C("Name", SqlType.NVarChar));
            var rows = e.Db[table].Rows.AsEnumerable();
            if (ordered) rows = rows.OrderBy(r => r[idColumn] as long?);
            foreach (var r in rows) result.Rows.Add(new[] { r[idColumn], r["Name"] });
            result.Count = result.Rows.Count;
        }

        private static void Brands(Exec e) => IdAndName(e, "Brand.Brands", "BrandID", true);
        private static void RegisterModels(Exec e) => IdAndName(e, "Register.Models", "ModelID", false);
        private static void ControllerModels(Exec e) => IdAndName(e, "Controller.Models", "ModelID", false);

        private static Row FirstActiveLocation(Exec e) =>
            e.Db["Location.Locations"].Rows.Where(Active).OrderBy(r => r["LocationID"] as long?).FirstOrDefault();

        private static void FirstLocation(Exec e)
        {
            var result = e.Select(C("ID", SqlType.BigInt), C("GUID", SqlType.Guid), C("BrandID", SqlType.BigInt), C("Name", SqlType.NVarChar),
                C("DisplayAs", SqlType.NVarChar), C("Identification", SqlType.NVarChar), C("UTC", SqlType.SmallInt), C("Status", SqlType.NVarChar),
                C("CountryCode", SqlType.NVarChar), C("LanguageCode", SqlType.NVarChar), C("CurrencyCode", SqlType.NVarChar), C("TimezoneName", SqlType.NVarChar));
            var l = FirstActiveLocation(e);
            if (l != null)
                result.Rows.Add(new[] { l["LocationID"], l["LocationGUID"], l["BrandID"], l["Name"], l["DisplayAs"], "", l["UTC"], l["Status"],
                    ((string)l["CountryCode"] ?? "US").ToUpperInvariant(), ((string)l["LanguageCode"] ?? "EN-US").ToUpperInvariant(),
                    ((string)l["CurrencyCode"] ?? "USD").ToUpperInvariant(), "" });
            result.Count = result.Rows.Count;
        }

        private static void ControllersOfFirstLocation(Exec e)
        {
            var result = e.Select(C("ID", SqlType.BigInt), C("GUID", SqlType.Guid), C("LocationID", SqlType.BigInt), C("ModelID", SqlType.BigInt),
                C("Name", SqlType.NVarChar), C("ControllerInterfaceURL", SqlType.NVarChar));
            var location = FirstActiveLocation(e);
            foreach (var c in e.Db["Location.Controllers"].Rows)
            {
                if (location == null || !Equals(c["LocationID"], location["LocationID"]) || !Active(c)) continue;
                var url = (string)c["ControllerInterfaceURL"] ?? "";
                if (url.TrimEnd(' ').Length > 1 && !url.EndsWith("/")) url += "/";
                result.Rows.Add(new[] { c["ControllerID"], c["ControllerGUID"], c["LocationID"], c["ModelID"], c["Name"], url });
            }
            result.Count = result.Rows.Count;
        }

        private static void RegistersOfController(Exec e)
        {
            var result = e.Select(C("ID", SqlType.BigInt), C("GUID", SqlType.Guid), C("ControllerID", SqlType.BigInt), C("ModelID", SqlType.BigInt),
                C("Name", SqlType.NVarChar), C("Number", SqlType.Int), C("CameraNumber", SqlType.SmallInt), C("VideoHQ", SqlType.Bit),
                C("VideoLQ", SqlType.Bit), C("CameraID", SqlType.BigInt));
            var id = e.P("@ID");
            var cameras = e.Db["Camera.Cameras"].Rows;
            foreach (var r in e.Db["Register.Registers"].Rows)
            {
                if (id == null || !Equals(r["ControllerID"], Convert.ToInt64(id)) || !Active(r)) continue;
                var joined = cameras.Where(c => r["CameraID"] != null && Equals(c["CameraID"], r["CameraID"])).ToList();
                if (joined.Count == 0) joined.Add(null);
                foreach (var c in joined)
                    result.Rows.Add(new[] { r["RegisterID"], r["RegisterGUID"], r["ControllerID"], r["ModelID"], r["Name"], r["Number"],
                        c?["Number"] ?? (short)-1, c?["VideoHQ"] ?? false, c?["VideoLQ"] ?? false, r["CameraID"] ?? -1L });
            }
            result.Count = result.Rows.Count;
        }

        private static void Cameras(Exec e)
        {
            var result = e.Select(C("ID", SqlType.BigInt), C("Number", SqlType.SmallInt), C("VideoHQ", SqlType.Bit), C("VideoLQ", SqlType.Bit));
            foreach (var c in e.Db["Camera.Cameras"].Rows.Where(Active).OrderBy(r => r["CameraID"] as long?))
                result.Rows.Add(new[] { c["CameraID"], c["Number"], c["VideoHQ"], c["VideoLQ"] });
            result.Count = result.Rows.Count;
        }
        #endregion

        #region Communication
        private static void BrokerEnabled(Exec e)
        {
            // In the database name taken below, dots inside brackets still split the name, and a
            // name of more than four parts still gives its last part. PARSENAME keeps bracketed
            // dots together and returns NULL for more than four parts.
            var result = e.Select(C("is_broker_enabled", SqlType.Bit));
            // PARSENAME( @Database, 1 ): the last part of a dotted name, brackets removed.
            var name = (e.P("@Database") as string)?.Split('.').Last().Trim('[', ']');
            var row = e.Db["master.sys.databases"].Rows.FirstOrDefault(r => SqlEquals(r["name"] as string, name));
            if (row != null) result.Rows.Add(new[] { row["is_broker_enabled"] });
            result.Count = result.Rows.Count;
        }

        private static void FirstMessage(Exec e)
        {
            var result = Messages(e);
            var row = RawData(e).FirstOrDefault(r => Int(r["Status"]) is var s && (s == null || s == 0 || s == 3012));
            if (row != null) result.Rows.Add(Message(row));
            result.Count = result.Rows.Count;
        }

        private static void UpdateMessageStatus(Exec e)
        {
            var id = e.P("@ID");
            var count = 0;
            foreach (var row in e.Db[Database.RawData].Rows.Where(r => id != null && Equals(r["INRawDataID"], Convert.ToInt64(id))))
            {
                e.Set(row, "Status", Int(e.P("@STATUS")));
                e.Set(row, "ProcessID", e.P("@ProcessID"));
                count++;
            }
            e.Count(TokenWriter.CmdUpdate, count);
        }

        private static void VerifyLocalMessages(Exec e)
        {
            var rows = e.Db[Database.RawData].Rows
                .Where(r => r["ProcessID"] != null && (Int(r["Status"]) == 0 || Int(r["Status"]) == 1) && r["IsSent"] == null).ToList();
            // IF EXISTS ( … ) BEGIN UPDATE … END: the UPDATE runs only when a row qualifies.
            if (rows.Count == 0) return;
            var now = UtcNow();
            foreach (var row in rows)
            {
                e.Set(row, "ProcessID", null);
                e.Set(row, "Status", null);
                e.Set(row, "ModifiedBy", e.P("@ProcessID"));
                e.Set(row, "ModifiedOn", now);
            }
            e.Count(TokenWriter.CmdUpdate, rows.Count);
        }

        private static void GetLocalMessages(Exec e)
        {
            var top = Convert.ToInt32(e.P("@Rows"));
            // A negative @Rows gives no rows here, where SQL Server raises an error for a negative
            // TOP count.
            var rows = RawData(e).Where(r => Int(r["Status"]) is var s && (s == null || s == 0 || s == 3012)).Take(Math.Max(top, 0));
            ClaimAndOutput(e, rows, true);
        }

        private static void UpdateLocalMessages(Exec e)
        {
            // UPDATE … FROM [IN].[_RAWDATA] AS [T] INNER JOIN @Messages AS [M] ON [M].[ID] = [T].[INRawDataID]
            var messages = (List<object[]>)e.P("@Messages");
            var now = UtcNow();
            var count = 0;
            foreach (var row in RawData(e).ToList())
            {
                var m = messages.FirstOrDefault(x => x[0] != null && Equals(Convert.ToInt64(x[0]), row["INRawDataID"]));
                if (m == null) continue;
                e.Set(row, "Status", Int(m[1]));
                e.Set(row, "ModifiedBy", e.P("@ProcessID"));
                e.Set(row, "ModifiedOn", now);
                count++;
            }
            e.Count(TokenWriter.CmdUpdate, count);
        }

        private static void UpdateLocalMessagesAsSent(Exec e)
        {
            var keys = ((List<object[]>)e.P("@Keys")).Where(k => k[0] != null && Convert.ToInt64(k[0]) != -1).Select(k => Convert.ToInt64(k[0])).ToList();
            var now = UtcNow();
            var count = 0;
            foreach (var row in RawData(e).Where(r => keys.Contains((long)r["INRawDataID"])).ToList())
            {
                e.Set(row, "IsSent", true);
                e.Set(row, "ModifiedBy", e.P("@ProcessID"));
                e.Set(row, "ModifiedOn", now);
                count++;
            }
            e.Count(TokenWriter.CmdUpdate, count);
        }

        private static void MessagesForReopenCheck(Exec e)
        {
            // A @lastActionDate sent as text is not converted here, so no row qualifies, where SQL
            // Server would convert it to a date before comparing.
            var last = e.P("@lastActionDate") as DateTime?;
            ClaimAndOutput(e, RawData(e).Where(r =>
                LocalTime(r) is DateTime local && last is DateTime l
                && DiffDays(local, l) == 0 && DiffMonths(local, l) == 0 && l.Year - local.Year == 0 && local < l), false);
        }

        private static void LastGndMessage(Exec e)
        {
            var row = RawData(e).Where(r => Int(r["Status"]) == 1 && Like(r["Data"], "<GNDData>"))
                .OrderByDescending(r => r["CreatedOn"] as DateTime?).Take(1);
            ClaimAndOutput(e, row, false);
        }

        private static void HistoricalMessagesGnd(Exec e)
        {
            // As with @lastActionDate above, a @LastActionDate sent as text matches no row here
            // instead of being converted.
            var after = e.P("@LastActionDate") as DateTime?;
            ClaimAndOutput(e, RawData(e).Where(r =>
                (Int(r["Status"]) == 1 || Int(r["Status"]) == 5)
                && (Like(r["Data"], "<SpyMessage") || Like(r["Data"], "<SpyMessage", 1))
                && r["CreatedOn"] is DateTime created && after is DateTime a && created > a), false);
        }

        private static void HistoricalMessagesNoGnd(Exec e)
        {
            var pastHours = Int(e.P("@PastHours"));
            var now = UtcNow();
            ClaimAndOutput(e, RawData(e).Where(r =>
                (Int(r["Status"]) == 1 || Int(r["Status"]) == 5)
                && Like(r["Data"], "<SpyMessage")
                && r["CreatedOn"] is DateTime created && pastHours is int h && DiffHours(created, now) < h), false);
        }
        #endregion

        #region Text overlay
        /// <summary>
        /// The date and camera are converted before comparing, but IdPos is compared with Equals
        /// exactly as sent. The same number as another .NET type, or a GUID given as text,
        /// therefore does not match, where SQL Server converts one side to the other's type.
        /// </summary>
        private static bool SameOverlay(Row ti, object date, object pos, object camera, object command, object line) =>
            date != null && Equals(ti["IdTextDate"], Database.Convert(SqlType.DateTime, date))
            && pos != null && Equals(ti["IdPos"], pos)
            && camera != null && Equals(ti["CameraID"], Convert.ToInt16(camera))
            && SqlEquals(ti["Command"] as string, command?.ToString())
            && SqlEquals(Left70(ti["Message"]), Left70(line));

        private static void VideoTextOverlay(Exec e)
        {
            // MERGE INTO [dbo].[TextInformation] USING @TextInfoParams (TrnRTCDate, RegisterID, CameraNo, Mode, Line)
            var table = e.Db[Database.VideoText];
            var count = 0;
            // Source rows are merged one at a time, so a later source row can match a row an
            // earlier one inserted, and two source rows matching one target row update it twice.
            // SQL Server matches every source row against the table as it was before the
            // statement, and raises an error when a target row would be updated more than once.
            foreach (var t in (List<object[]>)e.P("@TextInfoParams"))
            {
                var matched = table.Rows.Where(ti => SameOverlay(ti, t[0], t[1], t[2], t[3], t[4])).ToList();
                if (matched.Count > 0)
                    foreach (var ti in matched) e.Set(ti, "Message", t[4]);
                else
                    e.Insert(table, new Row
                    {
                        ["IdTextDate"] = Database.Convert(SqlType.DateTime, t[0]), ["IdPos"] = t[1],
                        ["CameraID"] = Database.Convert(SqlType.SmallInt, t[2]), ["Message"] = t[4], ["Command"] = t[3]?.ToString()
                    });
                count += Math.Max(matched.Count, 1);
            }
            e.Count(TokenWriter.CmdUpdate, count);
        }

        private static void EzCameraTextOverlay(Exec e) => EzCamera(e, "t");
        private static void EzCameraLocalTextOverlay(Exec e) => EzCamera(e, e.P("@Mode")?.ToString());

        private static void EzCamera(Exec e, string mode)
        {
            var table = e.Db[Database.EzCameraText];
            // SELECT TOP 1 @ID = [IdTextInformation] … : @ID keeps its value when no row matches.
            var found = table.Rows.FirstOrDefault(ti => SameOverlay(ti, e.P("@Videodatetime"), e.P("@RegisterGUID"), e.P("@CameraNumber"), mode, e.P("@Receipt")));
            if (found != null) e.Parameters["@ID"] = found["IdTextInformation"];
            e.Count(TokenWriter.CmdSelect, found == null ? 0 : 1);
            var id = e.P("@ID");
            if (id == null)
            {
                e.Insert(table, new Row
                {
                    ["IdTextDate"] = Database.Convert(SqlType.DateTime, e.P("@Videodatetime")), ["IdPos"] = e.P("@RegisterGUID"),
                    ["CameraID"] = Database.Convert(SqlType.SmallInt, e.P("@CameraNumber")), ["Message"] = e.P("@Receipt"), ["Command"] = mode
                });
                e.Count(TokenWriter.CmdInsert, 1);
            }
            else
            {
                var rows = table.Rows.Where(ti => Equals(ti["IdTextInformation"], Convert.ToInt64(id))).ToList();
                foreach (var ti in rows) e.Set(ti, "Message", e.P("@Receipt"));
                e.Count(TokenWriter.CmdUpdate, rows.Count);
            }
        }
        #endregion
    }
}
