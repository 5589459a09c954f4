/*
 * Builds Dapper DynamicParameters for the parser's SQL Server calls, turning domain objects into
 * table-valued parameters and single values into typed scalar parameters. Most methods follow the
 * same path: create a DataTable whose columns mirror a SQL table type, add one row per input
 * object in column order, wrap the table with AsTableValuedParameter under that type's name, and
 * usually add the process ID as a bigint scalar beside it. Every method is static and keeps no
 * state between calls, so they can be called in any order. Nested references such as Location,
 * Register, Employee or Transaction are read directly unless the code uses ?. or a fallback value.
 */
using Dapper;
using PrisaZa.BriteFen.Objects.Actions;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Communication;
using PrisaZa.BriteFen.Objects.Discounts;
using PrisaZa.BriteFen.Objects.EmployeeEvents;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Parsers.Events;
using PrisaZa.BriteFen.Objects.Payments;
using PrisaZa.BriteFen.Objects.Products;
using PrisaZa.BriteFen.Objects.Receipts;
using PrisaZa.BriteFen.Objects.Registers;
using PrisaZa.BriteFen.Objects.Reports;
using PrisaZa.BriteFen.Objects.Sensors;
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.BriteFen.Objects.Transactions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace PrisaZa.BriteFen.Database.Repository2
{
    /// <summary>
    /// Holds only static factory methods and no fields, so each call builds a new DataTable and
    /// DynamicParameters. SQL Server matches the columns of a table-valued parameter by position,
    /// not by name. The order of the columns in each Columns.AddRange call and the order of the
    /// values passed to Rows.Add must therefore both match the declared table type. Renaming a
    /// DataColumn has no effect on binding, but reordering one silently moves data into another
    /// column.
    /// </summary>
    internal class SqlParameterFactory
    {
        /// <summary>
        /// Two scalars with explicit DbTypes, bigint for the process ID and int for the row count,
        /// so Dapper does not infer the types from the CLR values.
        /// </summary>
        internal static DynamicParameters MessageRows(long processID, int rowsCount)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@Rows", rowsCount, DbType.Int32);

            return parameters;
        }
        /// <summary>
        /// Wraps one location ID in a one-row, one-column table of type [Parser].[ServiceVersions],
        /// so a single location can be passed where that table type is expected.
        /// </summary>
        internal static DynamicParameters ServiceVersionByLocationId(long locationID)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("locationID", typeof(long))
            });

            dataTable.Rows.Add(locationID);

            var parameters = new DynamicParameters();
            // The parameter name has no leading @. Dapper strips such a prefix when it normalises
            // parameter names, so "locationID" and "@locationID" bind the same way.
            parameters.Add("locationID", dataTable.AsTableValuedParameter("[Parser].[ServiceVersions]"));

            return parameters;
        }
        /// <summary>
        /// DbType.DateTime maps to the SQL Server datetime type, whose resolution is about 3.33 ms.
        /// Finer parts of lastActionDate are rounded when the value is sent.
        /// </summary>
        internal static DynamicParameters MessagesForLastActionDate(long processID, DateTime lastActionDate)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@LastActionDate", lastActionDate, DbType.DateTime);

            return parameters;
        }
        /// <summary>
        /// Same scalars as MessageRows, plus an optional pattern that is only added when present.
        /// </summary>
        internal static DynamicParameters MessageRowsWithIdentification(long processID, int rowsCount, string identification)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@Rows", rowsCount, DbType.Int32);
            // A null, empty or whitespace-only identification leaves @IdentificationPattern out of
            // the parameter set entirely rather than sending it as NULL. When present, the text is
            // passed unchanged, with no ":%" suffix as in IdentifiedLocationsRead, and as
            // AnsiString (varchar) rather than nvarchar.
            if (!string.IsNullOrWhiteSpace(identification))
                parameters.Add("@IdentificationPattern", identification, DbType.AnsiString);

            return parameters;
        }
        /// <summary>
        /// Builds the [Parser].[RegisterReports] table, one row per report, in the fifteen-column
        /// order declared below. BusinessTimeKey and BusinessTimeKeyExt are Int16 columns, so
        /// values outside -32768..32767 make Rows.Add throw.
        /// </summary>
        internal static DynamicParameters ReportInsert(long processID, ICollection<Report> reports)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("BusinessDayKey", typeof(int)),
                new DataColumn("ReportID", typeof(long)),
                new DataColumn("LocationID", typeof(long)),
                new DataColumn("RegisterID", typeof(long)),
                new DataColumn("ReportTypeID", typeof(long)),
                new DataColumn("Date", typeof(DateTime)),
                new DataColumn("BusinessTimeKey", typeof(Int16)),
                new DataColumn("BusinessTimeKeyExt", typeof(Int16)),
                new DataColumn("Key", typeof(string)),
                new DataColumn("Description", typeof(string)),
                new DataColumn("Number", typeof(long)),
                new DataColumn("EmployeeID", typeof(long)),
                new DataColumn("ManagerID", typeof(long)),
                new DataColumn("OriginalID", typeof(long)),
                new DataColumn("VideoDateTime", typeof(DateTime)),
            });

            // Location and Register are dereferenced directly, so a report missing either throws
            // NullReferenceException and no parameters are returned. ReportType, Employee and
            // Manager are optional: ?. yields null, which the DataTable stores as DBNull because
            // these columns have no default value. NumberRaw, not a parsed number, fills the long
            // Number column.
            foreach (var report in reports)
                dataTable.Rows.Add(new object[]
                {
                    report.BusinessDayKey,
                    report.ID,
                    report.Location.ID,
                    report.Register.ID,
                    report.ReportType?.ID,
                    report.ReportDate,
                    report.BusinessTimeKey,
                    report.BusinessTimeExtKey,
                    report.Key,
                    report.Description,
                    report.NumberRaw,
                    report.Employee?.ID,
                    report.Manager?.ID,
                    report.OriginalID,
                    report.VideoDateTime
                });

            // The process ID travels as its own scalar next to the table, not inside any row.
            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@Reports", dataTable.AsTableValuedParameter("[Parser].[RegisterReports]"));

            return parameters;
        }
        /// <summary>
        /// Builds the [AlertService].[SensorEvents] table, one row per sensor event.
        /// </summary>
        internal static DynamicParameters AlertsSensorsEventsInsert(long processID, ICollection<SensorEvent> sensorEvents)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("BusinessDayKey", typeof(int)),
                new DataColumn("LocationID", typeof(long)),
                new DataColumn("SensorID", typeof(long)),
                new DataColumn("Date", typeof(DateTime)),
                new DataColumn("Value", typeof(int)),
                new DataColumn("ValueDescription", typeof(string)),
                new DataColumn("Description", typeof(string))
            });

            // A missing Location is written as 0 rather than NULL, unlike the optional IDs in
            // ReportInsert. Sensor is dereferenced directly and must be set. Value goes into an
            // int column, so it must fit in 32 bits.
            foreach (var sensorEvent in sensorEvents)
                dataTable.Rows.Add(
                    sensorEvent.BusinessDayKey,
                    sensorEvent.Location?.ID ?? 0,
                    sensorEvent.Sensor.ID,
                    sensorEvent.Date,
                    sensorEvent.Value,
                    sensorEvent.ValueDescription,
                    sensorEvent.Description);

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@SensorEvents", dataTable.AsTableValuedParameter("[AlertService].[SensorEvents]"));

            return parameters;
        }
        /// <summary>
        /// Status update for a single message, sent as scalars. The enum is cast to int so the
        /// value goes out as its underlying number, not its name. For several messages at once,
        /// MessagesUpdate sends the same ID/status pairs as a table.
        /// </summary>
        internal static DynamicParameters MessageStatusUpdate(long inRawDataId, MessageStatus messageStatus, long processId)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@ID", inRawDataId, DbType.Int64);
            parameters.Add("@Status", (int)messageStatus, DbType.Int32);
            parameters.Add("@ProcessID", processId, DbType.Int64);

            return parameters;
        }
        /// <summary>
        /// Report contents share the Receipt type with transaction receipts. Here, ReceiptObject.ID
        /// fills the ReportID column, and the table type is [Parser].[RegisterReportContents]
        /// instead of [Parser].[TransactionReceipts_v2].
        /// </summary>
        internal static DynamicParameters ReportReceiptInsert(long processID, ICollection<Receipt> receipts)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("ID", typeof(long)),
                new DataColumn("ReportID", typeof(long)),
                new DataColumn("String", typeof(string)),
                new DataColumn("BusinessDayKey", typeof(int))
            });

            // ReceiptObject supplies both the parent ID and the BusinessDayKey, so it must be
            // non-null for every receipt.
            receipts.ForEach(r => dataTable.Rows.Add(r.ID, r.ReceiptObject.ID, r.Body, r.ReceiptObject.BusinessDayKey));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@Receipts", dataTable.AsTableValuedParameter("[Parser].[RegisterReportContents]"));

            return parameters;
        }
        /// <summary>
        /// Same table type and parameter name as Keys, differing only in taking an array. Duplicate
        /// IDs become duplicate rows, and an empty array produces a table with zero rows.
        /// </summary>
        internal static DynamicParameters ObjectsByIds(long processID, Int64[] keys)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add(new DataColumn("ID", typeof(long)));

            keys.ForEach(k => dataTable.Rows.Add(k));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@Keys", dataTable.AsTableValuedParameter("[Parser].[Keys]"));

            return parameters;
        }
        /// <summary>
        /// Builds the [Parser].[Cashdrops] table from cash operations, one row per operation.
        /// </summary>
        internal static DynamicParameters CashOperationsInsert(Int64 processID, ICollection<CashOperation> cashOperations)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("ID", typeof(long)),
                new DataColumn("LocationID", typeof(long)),
                new DataColumn("RegisterID", typeof(long)),
                new DataColumn("EmployeeID", typeof(long)),
                new DataColumn("TypeID", typeof(long)),
                new DataColumn("Date", typeof(DateTime)),
                new DataColumn("BusinessDayKey", typeof(int)),
                new DataColumn("BusinessTimeKey", typeof(Int16)),
                new DataColumn("BusinessTimeExtKey", typeof(Int16)),
                new DataColumn("Number", typeof(string)),
                new DataColumn("Net", typeof(decimal)),
                new DataColumn("UniqueKey", typeof(long)),
                new DataColumn("VideoDateTime", typeof(DateTime))
            });

            // Location, Register and Employee are dereferenced directly and must all be set. The
            // Type enum is cast to long to fill TypeID, and Number is converted with ToString to
            // match the string column. Because of this, a Number that is itself null throws here
            // instead of becoming NULL.
            foreach (var cashOperation in cashOperations)
                dataTable.Rows.Add(
                    cashOperation.ID,
                    cashOperation.Location.ID,
                    cashOperation.Register.ID,
                    cashOperation.Employee.ID,
                    (long)cashOperation.Type,
                    cashOperation.TransactionDate,
                    cashOperation.BusinessDayKey,
                    cashOperation.BusinessTimeKey,
                    cashOperation.BusinessTimeExtKey,
                    cashOperation.Number.ToString(),
                    cashOperation.Net,
                    cashOperation.UniqueKey,
                    cashOperation.VideoDateTime);

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@CashOperations", dataTable.AsTableValuedParameter("[Parser].[Cashdrops]"));

            return parameters;
        }
        /// <summary>
        /// One row per discount/location pair, with no de-duplication. Repeated pairs are sent as
        /// repeated rows.
        /// </summary>
        internal static DynamicParameters LocationDiscounts(Int64 processID, ICollection<LocationDiscount> locationDiscounts)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("DiscountID", typeof(long)),
                new DataColumn("LocationID", typeof(long))
            });

            // The IDs are copied straight from the link objects, with no lookup of the referenced
            // discount or location.
            locationDiscounts.ForEach(ld => dataTable.Rows.Add(ld.DiscountID, ld.LocationID));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@LocationDiscounts", dataTable.AsTableValuedParameter("[Parser].[LocationDiscounts]"));

            return parameters;
        }
        /// <summary>
        /// Same two-column pair layout as LocationDiscounts, with the payment ID in place of the
        /// discount ID.
        /// </summary>
        internal static DynamicParameters LocationPaymentInsert(Int64 processID, ICollection<LocationPayment> locationPayments)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("PaymentID", typeof(long)),
                new DataColumn("LocationID", typeof(long))
            });

            locationPayments.ForEach(lp => dataTable.Rows.Add(lp.PaymentID, lp.LocationID));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@LocationPayments", dataTable.AsTableValuedParameter("[Parser].[LocationPayments]"));

            return parameters;
        }
        /// <summary>
        /// Each action row is denormalised with its parent transaction's employee, register,
        /// location, type and business time keys. Transaction and its Employee, Register and
        /// Location must all be non-null. The same layout, table type and parameter name are
        /// produced by TransactionActionInsert, so a change to [Parser].[TransactionActions] has to
        /// be made in both methods.
        /// </summary>
        internal static DynamicParameters ActionInsert(Int64 processID, ICollection<TransactionAction> actions)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("TransactionID", typeof(Int64)),
                new DataColumn("ActionID", typeof(Int64)),                
                new DataColumn("EmployeeID", typeof(Int64)),
                new DataColumn("RegisterID", typeof(Int64)),
                new DataColumn("LocationID", typeof(Int64)),
                new DataColumn("TypeID", typeof(Int64)),
                new DataColumn("Count", typeof(Int16)),
                new DataColumn("Order", typeof(Int16)),
                new DataColumn("Description", typeof(string)),
                new DataColumn("Value", typeof(string)),
                new DataColumn("ValueID", typeof(Int64)),
                new DataColumn("Duration", typeof(Int32)),
                new DataColumn("BusinessDayKey", typeof(int)),
                new DataColumn("BusinessTimeKey", typeof(Int16)),
                new DataColumn("BusinessTimeExtKey", typeof(Int16)),
                new DataColumn("ActionDateTime", typeof(DateTime)),
                new DataColumn("VideoDateTime", typeof(DateTime))
            });

            // Count and Order go into Int16 columns, so a value above 32767 makes Rows.Add throw.
            // TypeID is the parent transaction's type, not a per-action type.
            actions.ForEach(a => dataTable.Rows.Add(
                a.Transaction.ID,
                a.ID,
                a.Transaction.Employee.ID,
                a.Transaction.Register.ID,
                a.Transaction.Location.ID,
                (long)a.Transaction.Type,
                a.Count,
                a.Order,
                a.Description,
                a.Value,
                a.ValueID,
                a.Duration,
                a.Transaction.BusinessDayKey,
                a.Transaction.BusinessTimeKey,
                a.Transaction.BusinessTimeExtKey,
                a.ActionDateTime,
                a.VideoDateTime));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@TransactionActions", dataTable.AsTableValuedParameter("[Parser].[TransactionActions]"));

            return parameters;
        }
        /// <summary>
        /// Same two-column pair layout as LocationDiscounts and LocationPayments, with the product
        /// ID first.
        /// </summary>
        internal static DynamicParameters LocationProductsInsert(Int64 processID, ICollection<LocationProduct> locationProducts)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("ProductID", typeof(long)),
                new DataColumn("LocationID", typeof(long))
            });

            locationProducts.ForEach(lp => dataTable.Rows.Add(lp.ProductID, lp.LocationID));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@LocationProducts", dataTable.AsTableValuedParameter("[Parser].[LocationProducts]"));

            return parameters;
        }
        /// <summary>
        /// Builds the [Parser].[Discounts2] table. Category, RegisterModel and Brand are
        /// dereferenced directly and must be set.
        /// </summary>
        internal static DynamicParameters DiscountInsert(Int64 processID, ICollection<Discount> discounts)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("ID", typeof(long)),
                new DataColumn("CategoryID", typeof(long)),
                new DataColumn("RegisterModelID", typeof(long)),
                new DataColumn("BrandID", typeof(long)),
                new DataColumn("Name", typeof(string)),
                new DataColumn("DisplayAs", typeof(string)),
                new DataColumn("IsTransactionDiscount", typeof(bool)),
                new DataColumn("IsEmployeeMeal", typeof(bool))
            });

            // IsTransactionDiscount is sent as NULL when false and true otherwise, so that column
            // never carries false. IsEmployeeMeal is passed as it is, so a false value there does
            // stay false. For example, a discount with both flags false becomes a row with NULL
            // and false.
            foreach (var discount in discounts)
                dataTable.Rows.Add(
                    discount.ID,
                    discount.Category.ID,
                    discount.RegisterModel.ID,
                    discount.Brand.ID,
                    discount.Name,
                    discount.DisplayAs,
                    discount.IsTransactionDiscount == false ? (bool?)null : true,
                    discount.IsEmployeeMeal);

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@Discounts", dataTable.AsTableValuedParameter("[Parser].[Discounts2]"));

            return parameters;
        }
        /// <summary>
        /// Two-column ID/name rows. The fully qualified type name is used for the parameter's
        /// element type.
        /// </summary>
        internal static DynamicParameters DiscountCategoryInsert(Int64 processID, ICollection<PrisaZa.BriteFen.Objects.Discounts.DiscountCategory> categories)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("ID", typeof(long)),
                new DataColumn("Name", typeof(string))
            });

            categories.ForEach(c => dataTable.Rows.Add(c.ID, c.Name));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@Categories", dataTable.AsTableValuedParameter("[Parser].[DiscountCategories]"));

            return parameters;
        }
        /// <summary>
        /// Same ID/name layout as DiscountCategoryInsert, bound to [Parser].[Taxes].
        /// </summary>
        internal static DynamicParameters TaxInsert(Int64 processID, ICollection<PrisaZa.BriteFen.Objects.Taxes.Tax> taxes)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("ID", typeof(long)),
                new DataColumn("Name", typeof(string))
            });

            taxes.ForEach(c => dataTable.Rows.Add(c.ID, c.Name));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@Taxes", dataTable.AsTableValuedParameter("[Parser].[Taxes]"));

            return parameters;
        }
        /// <summary>
        /// Category is dereferenced directly, so every payment must have one.
        /// </summary>
        internal static DynamicParameters PaymentInsert(Int64 processID, ICollection<Payment> payments)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("ID", typeof(long)),
                new DataColumn("CategoryID", typeof(long)),
                new DataColumn("Name", typeof(string)),
            });

            payments.ForEach(c => dataTable.Rows.Add(c.ID, c.Category.ID, c.Name));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@Payments", dataTable.AsTableValuedParameter("[Parser].[Payments]"));

            return parameters;
        }
        /// <summary>
        /// Builds the [Parser].[Products] table. SubCategory, RegisterModel and Brand must be set
        /// for each product.
        /// </summary>
        internal static DynamicParameters ProductInsert(Int64 processID, ICollection<Product> products)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("ID", typeof(long)),
                new DataColumn("SubcategoryID", typeof(long)),
                new DataColumn("RegisterModelID", typeof(long)),
                new DataColumn("BrandID", typeof(long)),
                new DataColumn("PLU", typeof(string)),
                new DataColumn("Name", typeof(string)),
                new DataColumn("DisplayAs", typeof(string)),
                new DataColumn("IsMealSet", typeof(bool)),
                new DataColumn("IsModifier", typeof(bool))
            });

            // Both flags use the false-to-NULL mapping: false becomes NULL and true stays true.
            // The value in the ninth position, IsQualifier, lands in the IsModifier column because
            // binding is positional.
            foreach (var product in products)
                dataTable.Rows.Add(
                    product.ID,
                    product.SubCategory.ID,
                    product.RegisterModel.ID,
                    product.Brand.ID,
                    product.PLU,
                    product.Name,
                    product.DisplayAs,
                    product.IsMealSet == false ? (bool?)null : true,
                    product.IsQualifier == false ? (bool?)null : true);

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@Products", dataTable.AsTableValuedParameter("[Parser].[Products]"));

            return parameters;
        }
        /// <summary>
        /// One row per product category. Brand is dereferenced directly and must be set.
        /// </summary>
        internal static DynamicParameters ProductCategoryInsert(Int64 processID, ICollection<ProductCategory> productCategories)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("ID", typeof(long)),
                new DataColumn("Name", typeof(string)),
                new DataColumn("BrandID", typeof(long))
            });

            productCategories.ForEach(c => dataTable.Rows.Add(
                c.ID,
                c.Name,
                c.Brand.ID));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            // "Categories" has no leading @. Dapper normalises the name the same way as
            // "@Categories".
            parameters.Add("Categories", dataTable.AsTableValuedParameter("[Parser].[Categories]"));

            return parameters;
        }
        /// <summary>
        /// Two bigint scalars: the process ID and a single transaction ID.
        /// </summary>
        internal static DynamicParameters TransactionId(Int64 processID, Int64 transactionId)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@TransactionID", transactionId, DbType.Int64);

            return parameters;
        }
        /// <summary>
        /// Iterating an IGrouping yields its elements, here KeyValuePairs, so to.Key is the
        /// TransactionOrigin of each pair. The grouping's own key and each pair's Value are not
        /// read; TypeID comes from the origin's own TransactionType.
        /// </summary>
        internal static DynamicParameters TransactionSelectIds(long processID, IGrouping<TransactionType, KeyValuePair<TransactionOrigin, TransactionType>> transactionOrigins)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("LocationID", typeof(long)),
                new DataColumn("RegisterID", typeof(long)),
                new DataColumn("TypeID", typeof(long)),
                new DataColumn("Date", typeof(DateTime)),
                new DataColumn("BusinessDayKey", typeof(int)),
                new DataColumn("Number", typeof(string)),
                new DataColumn("UniqueKey", typeof(long)),
                new DataColumn("OriginalID", typeof(long)),
                new DataColumn("UpperDateLimitForTransactionOrigin", typeof(DateTime)),
            });

            // The enum is cast to long? so a null origin type becomes NULL rather than throwing.
            // Number is turned into a string to fit the string column, and a null Number yields
            // NULL through ?. before ToString.
            transactionOrigins.ForEach(to => dataTable.Rows.Add(
                to.Key.LocationID,
                to.Key?.RegisterID,
                (long?)to.Key?.TransactionType,
                to.Key?.TransactionDate,
                to.Key.BusinessDayKey,
                to.Key?.Number?.ToString(),
                to.Key?.UniqueKey,
                to.Key?.OriginalID,
                to.Key.UpperDateLimitForTransactionOrigin
            ));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@TransactionUpdate", dataTable.AsTableValuedParameter("[Parser].[TransactionUpdate_v2]"));

            return parameters;
        }
        /// <summary>
        /// Scalar lookup of a single transaction built from the event arguments. DbType.Date sends
        /// only the date part of TransactionDate; any time of day is dropped. Number is sent here
        /// as bigint, whereas the table-valued methods write transaction numbers as strings.
        /// </summary>
        internal static DynamicParameters TransactionSelectOne(long processID, ParserTransactionEventArgs e)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@BusinessDayKey", e.BusinessDayKey, DbType.Int32);
            parameters.Add("@LocationID", e.LocationID, DbType.Int64);
            parameters.Add("@RegisterID", e.RegisterID, DbType.Int64);
            parameters.Add("@OriginalID", e.OriginalID, DbType.Int64);
            parameters.Add("@Number", e.Number, DbType.Int64);
            parameters.Add("@TransactionDate", e.TransactionDate, DbType.Date);
            parameters.Add("@TypeID", e.TypeID, DbType.Int64);

            return parameters;
        }
        /// <summary>
        /// Category is dereferenced directly, so every subcategory needs one.
        /// </summary>
        internal static DynamicParameters ProductSubcategoryInsert(long processID, ICollection<ProductSubCategory> productSubCategories)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("ID", typeof(long)),
                new DataColumn("Name", typeof(string)),
                new DataColumn("CategoryID", typeof(long))
            });
            productSubCategories.ForEach(s => dataTable.Rows.Add(
                s.ID,
                s.Name,
                s.Category.ID));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@Subcategories", dataTable.AsTableValuedParameter("[Parser].[Subcategories]"));

            return parameters;
        }
        /// <summary>
        /// Builds the thirty-column [Parser].[Transactions_v4] table. This is the widest layout in
        /// the class, so the column order must be kept in step with the SQL table type when either
        /// changes.
        /// </summary>
        internal static DynamicParameters TransactionInsert(long processID, IEnumerable<Transaction> transactions)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                    new DataColumn("ID", typeof(long)),
                    new DataColumn("LocationID", typeof(long)),
                    new DataColumn("RegisterID", typeof(long)),
                    new DataColumn("EmployeeID", typeof(long)),
                    new DataColumn("ManagerID", typeof(long)),
                    new DataColumn("TypeID", typeof(long)),
                    new DataColumn("Date", typeof(DateTime)),
                    new DataColumn("BusinessDayKey", typeof(int)),
                    new DataColumn("BusinessTimeKey", typeof(Int16)),
                    new DataColumn("BusinessTimeExtKey", typeof(Int16)),
                    new DataColumn("Number", typeof(string)),
                    new DataColumn("IsVoid", typeof(bool)),
                    new DataColumn("IsRefund", typeof(bool)),
                    new DataColumn("IsCorrected", typeof(bool)),
                    new DataColumn("IsCustomerSale", typeof(bool)),
                    new DataColumn("IsSuspiciousSystem", typeof(bool)),
                    new DataColumn("SuspiciuosFactor", typeof(double)),
                    new DataColumn("Gross", typeof(decimal)),
                    new DataColumn("Net", typeof(decimal)),
                    new DataColumn("Tax", typeof(decimal)),
                    new DataColumn("Discount", typeof(decimal)),
                    new DataColumn("EmployeeMealCount", typeof(Int16)),
                    new DataColumn("EmployeeMealValue", typeof(decimal)),
                    new DataColumn("UniqueKey", typeof(long)),
                    new DataColumn("OriginalID", typeof(long)),
                    new DataColumn("ParentTransactionID", typeof(long)),
                    new DataColumn("VideoDateTime", typeof(DateTime)),
                    new DataColumn("CorrectedProductsValue", typeof(decimal)),
                    new DataColumn("TableID", typeof(long)),
                    new DataColumn("TransactionSplitID", typeof(long)),
            });

            // Location, Register and Employee are required, while Manager, Parent, Table and Split
            // may be null and become NULL. The five flags use the false-to-NULL mapping.
            // SuspiciousFactor, Discount and the two employee-meal values are only sent when their
            // flag is set; otherwise the column gets NULL. For example, a transaction with
            // IsDiscount false and Discount 5 still sends NULL for Discount. VoidAmount fills the
            // CorrectedProductsValue column by position.
            foreach (var transaction in transactions)
                dataTable.Rows.Add(
                    transaction.ID,
                    transaction.Location.ID,
                    transaction.Register.ID,
                    transaction.Employee.ID,
                    transaction.Manager?.ID,
                    (long)transaction.Type,
                    transaction.TransactionDate,
                    transaction.BusinessDayKey,
                    transaction.BusinessTimeKey,
                    transaction.BusinessTimeExtKey,
                    transaction.Number.ToString(),
                    transaction.IsVoid == false ? (bool?)null : true,
                    transaction.IsRefund == false ? (bool?)null : true,
                    transaction.IsCorrected == false ? (bool?)null : true,
                    transaction.IsCustomerSale == false ? (bool?)null : true,
                    transaction.IsSuspicious == false ? (bool?)null : true,
                    transaction.IsSuspicious == false ? (double?)null : transaction.SuspiciousFactor,
                    transaction.Gross,
                    transaction.Net,
                    transaction.Tax,
                    transaction.IsDiscount == false ? (decimal?)null : transaction.Discount,
                    transaction.IsEmployeeMeal == false ? (short?)null : transaction.EmployeeMealCount,
                    transaction.IsEmployeeMeal == false ? (decimal?)null : transaction.EmployeeMealAmount,
                    transaction.UniqueKey,
                    transaction.OriginalID,
                    transaction.Parent?.ID,
                    transaction.VideoDateTime,
                    transaction.VoidAmount,
                    transaction.Table?.ID,
                    transaction.Split?.ID);

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@Transactions", dataTable.AsTableValuedParameter("[Parser].[Transactions_v4]"));

            return parameters;
        }
        internal static DynamicParameters Keys(long processID, ICollection<long> keys)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("ID", typeof(long))
            });

            keys.ForEach(k => dataTable.Rows.Add(k));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@Keys", dataTable.AsTableValuedParameter("[Parser].[Keys]"));

            return parameters;
        }
        internal static DynamicParameters UpdateTransactionsTypes(long processID, IEnumerable<(long Id, int BusinessDayKey)> keys, TransactionType transactionType)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("ID", typeof(long)),
                new DataColumn("BusinessDayKey", typeof(int))
            });

            // The tuple is deconstructed into locals whose names match its element names.
            // Duplicate tuples are kept as duplicate rows.
            foreach (var (Id, BusinessDayKey) in keys)
                dataTable.Rows.Add(Id, BusinessDayKey);

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@Transactions", dataTable.AsTableValuedParameter("[Parser].[IDAndBusinessDayKey]"));
            parameters.Add("@TypeID", (long)transactionType, DbType.Int64);

            return parameters;
        }
        /// <summary>
        /// Batch form of MessageStatusUpdate: each message contributes its own ID and its status
        /// cast to int.
        /// </summary>
        internal static DynamicParameters MessagesUpdate(long processID, ICollection<Message> messages)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                    new DataColumn("ID", typeof(long)),
                    new DataColumn("Status", typeof(int))
            });

            messages.ForEach(m => dataTable.Rows.Add(
                 m.ID,
                 (int)m.Status));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@Messages", dataTable.AsTableValuedParameter("[Parser].[Messages]"));

            return parameters;
        }
        /// <summary>
        /// Location is dereferenced directly. Number is written to a string column, so a numeric
        /// value is stored through the DataTable's conversion to string.
        /// </summary>
        internal static DynamicParameters ManagersInsert(long processID, ICollection<Manager> managers)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("ID", typeof(long)),
                new DataColumn("LocationID", typeof(long)),
                new DataColumn("Name", typeof(string)),
                new DataColumn("Number", typeof(string)),
            });

            managers.ForEach(m => dataTable.Rows.Add(
                m.ID,
                m.Location.ID,
                m.Name,
                m.Number));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@Managers", dataTable.AsTableValuedParameter("[Parser].[Managers]"));

            return parameters;
        }
        internal static DynamicParameters TransactionCacheInsert(long processID, IEnumerable<Transaction> transactions)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("TransactionID", typeof(long)),
                new DataColumn("BusinessDayKey", typeof(int)),
                new DataColumn("IsNew", typeof(bool)),
                new DataColumn("CreatedBy", typeof(long)),
            });

            foreach (var transaction in transactions)
                dataTable.Rows.Add(
                    transaction.ID, transaction.BusinessDayKey, transaction.IsNew, processID);

            var parameters = new DynamicParameters();
            parameters.Add("@TransactionDefinitions", dataTable.AsTableValuedParameter("[ParserCache].[TransactionDefinitions]"));

            return parameters;
        }
        /// <summary>
        /// Sends the enum member's name, not its number, as varchar through AnsiString. For a value
        /// with no named member, Enum.GetName returns null.
        /// </summary>
        internal static DynamicParameters ParserType(long processID, ParserType parserType)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@ParserName", Enum.GetName(typeof(ParserType), parserType), DbType.AnsiString);

            return parameters;
        }
        internal static DynamicParameters SensorType(long processID, string sensorType)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@ParserName", sensorType);

            return parameters;
        }
        /// <summary>
        /// The identification is turned into a prefix pattern by appending ":%", where % is the SQL
        /// LIKE wildcard. For example, "abc" becomes "abc:%", which matches "abc:1" but not
        /// "abcd:1". A null identification becomes just ":%", because string concatenation treats
        /// null as empty.
        /// </summary>
        internal static DynamicParameters IdentifiedLocationsRead(string identification, ParserType parserType)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@IdentificationPattern", identification + ":%", DbType.AnsiString);
            parameters.Add("@ParserName", Enum.GetName(typeof(ParserType), parserType), DbType.AnsiString);

            return parameters;
        }
        /// <summary>
        /// Same four-column layout as ManagersInsert, bound to [Parser].[Employees]. Location must
        /// be set for each employee.
        /// </summary>
        internal static DynamicParameters EmployeesInsert(long processID, ICollection<Employee> employees)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("ID", typeof(long)),
                new DataColumn("LocationID", typeof(long)),
                new DataColumn("Name", typeof(string)),
                new DataColumn("Number", typeof(string))
            });

            employees.ForEach(e => dataTable.Rows.Add(
                e.ID,
                e.Location.ID,
                e.Name,
                e.Number));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@Employees", dataTable.AsTableValuedParameter("[Parser].[Employees]"));

            return parameters;
        }
        /// <summary>
        /// The minimal parameter set: only the process ID, as bigint.
        /// </summary>
        internal static DynamicParameters ProcessID(long processID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);

            return parameters;
        }
        internal static DynamicParameters MessagesUpdateAsSent(long processID, long[] rawDataIds)
        {
            var dataTable = new DataTable();
            dataTable.Columns.Add("ID", typeof(long));

            rawDataIds.ForEach(r => dataTable.Rows.Add(r));

            var parameters = new DynamicParameters();
            parameters.Add("@Keys", dataTable.AsTableValuedParameter("[Parser].[Keys]"));
            parameters.Add("@ProcessID", processID);

            return parameters;
        }
        internal static DynamicParameters MessageID(long processID, long inRawDataID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@ID", inRawDataID, DbType.Int64);

            return parameters;
        }

        /// <summary>
        /// Employee and Register are dereferenced directly. LocalTime fills the Time column by
        /// position. ClockIn and ClockOut go into DateTime columns, so null values there become
        /// NULL.
        /// </summary>
        internal static DynamicParameters TimeClocksUpdate(long processID, ICollection<TimeClock> timeClocks)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                    new DataColumn("EmployeeID", typeof(long)),
                    new DataColumn("RegisterID", typeof(long)),
                    new DataColumn("Time", typeof(DateTime)),
                    new DataColumn("ClockIn", typeof(DateTime)),
                    new DataColumn("ClockOut", typeof(DateTime)),
                    new DataColumn("Description", typeof(string)),
                    new DataColumn("BusinessDayKey", typeof(int)),
            });

            timeClocks.ForEach(t => dataTable.Rows.Add(
                t.Employee.ID,
                t.Register.ID,
                t.LocalTime,
                t.ClockIn,
                t.ClockOut,
                t.Description,
                t.BusinessDayKey));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@Timeclocks", dataTable.AsTableValuedParameter("[Parser].[Timeclocks]"));

            return parameters;
        }
        /// <summary>
        /// One row per employee event for [Parser].[EmployeeEvents]. Register and Employee must be
        /// set, and the Type enum is cast to long.
        /// </summary>
        internal static DynamicParameters AttendancesUpdate(long processID, ICollection<EmployeeEvent> employeeEvents)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("BusinessDayKey", typeof(int)),
                new DataColumn("RegisterID", typeof(long)),
                new DataColumn("EmployeeID", typeof(long)),
                new DataColumn("EmployeeAttendanceID", typeof(long)),
                new DataColumn("Description", typeof(string)),
                new DataColumn("MatchingKey", typeof(string)),
                new DataColumn("TypeID", typeof(long)),
                new DataColumn("Date", typeof(DateTime)),
                new DataColumn("VideoDateTime", typeof(DateTime)),
                new DataColumn("Number", typeof(string))
            });

            // A TimeClock ID of 0 is treated the same as a missing time clock and sent as NULL.
            // For example, an event whose TimeClock has ID 0 and one with no TimeClock both get
            // NULL, while ID 42 is sent as 42. NumberRaw fills the string Number column.
            employeeEvents.ForEach(e => dataTable.Rows.Add(
                e.BusinessDayKey,
                e.Register.ID,
                e.Employee.ID,
                e?.TimeClock?.ID == 0 || e?.TimeClock?.ID == null ? (long?)null : e.TimeClock?.ID,
                e.Description,
                e.MatchingKey,
                (long)e.Type,
                e.Date,
                e.VideoDateTime,
                e.NumberRaw));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@EmployeeEvents", dataTable.AsTableValuedParameter("[Parser].[EmployeeEvents]"));

            return parameters;
        }
        /// <summary>
        /// The table has no ID column, so locations are described only by brand, names,
        /// identification and UTC offset. Brand must be set. UTC goes into an int column, so a
        /// non-integer offset is converted when it is added to the row.
        /// </summary>
        internal static DynamicParameters LocationInsert(long processID, ICollection<Location> locations)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("BrandID", typeof(long)),
                new DataColumn("Name", typeof(string)),
                new DataColumn("DisplayAs", typeof(string)),
                new DataColumn("Identification", typeof(string)),
                new DataColumn("UTC", typeof(int))
            });

            locations.ForEach(l => dataTable.Rows.Add(
                l.Brand.ID,
                l.Name,
                l.DisplayAs,
                l.Identification,
                l.UTC));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@Locations", dataTable.AsTableValuedParameter("[Parser].[Locations]"));

            return parameters;
        }
        /// <summary>
        /// Like LocationInsert, the table carries no controller ID. Location and Model must be set.
        /// </summary>
        internal static DynamicParameters ControllerInsert(long processID, ICollection<Controller> controllers)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("LocationID", typeof(long)),
                new DataColumn("ModelID", typeof(long)),
                new DataColumn("Name", typeof(string)),
                new DataColumn("DisplayAs", typeof(string))
            });

            controllers.ForEach(c => dataTable.Rows.Add(
                c.Location.ID,
                c.Model.ID,
                c.Name,
                c.DisplayAs));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@Controllers", dataTable.AsTableValuedParameter("[Parser].[Controllers]"));

            return parameters;
        }
        /// <summary>
        /// Model and Controller are dereferenced directly. Number is an int column.
        /// </summary>
        internal static DynamicParameters RegisterInsert(long processID, ICollection<Register> registers)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("ID", typeof(long)),
                new DataColumn("ModelID", typeof(long)),
                new DataColumn("ControllerID", typeof(long)),
                new DataColumn("Name", typeof(string)),
                new DataColumn("Number", typeof(int))
            });

            registers.ForEach(r => dataTable.Rows.Add(
                r.ID,
                r.Model.ID,
                r.Controller.ID,
                r.Name,
                r.Number));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@Registers", dataTable.AsTableValuedParameter("[Parser].[Registers]"));

            return parameters;
        }
        /// <summary>
        /// Sensors are sent through the same [Parser].[Registers] table type, with the same five
        /// columns in the same order as RegisterInsert. Because the type is shared, the two column
        /// lists have to stay identical. Model and Controller must be set on each sensor.
        /// </summary>
        internal static DynamicParameters SensorsInsert(long processID, ICollection<Sensor> sensors)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("ID", typeof(long)),
                new DataColumn("ModelID", typeof(long)),
                new DataColumn("ControllerID", typeof(long)),
                new DataColumn("Name", typeof(string)),
                new DataColumn("Number", typeof(int))
            });

            sensors.ForEach(s => dataTable.Rows.Add(
                s.ID,
                s.Model.ID,
                s.Controller.ID,
                s.Name,
                s.Number));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@Sensors", dataTable.AsTableValuedParameter("[Parser].[Registers]"));

            return parameters;
        }
        /// <summary>
        /// Product lines denormalised with their parent transaction's location, register, employee,
        /// type and time keys. Quantity is a float column, which is System.Single, so fractional
        /// quantities keep about seven significant digits. Parent is optional, and the
        /// CorrectionType enum is cast to long.
        /// </summary>
        internal static DynamicParameters ProductItemsInsert(Int64 processID, ICollection<ProductItem> productItems)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("TransactionID", typeof(long)),
                new DataColumn("ProductID", typeof(long)),
                new DataColumn("Amount", typeof(decimal)),
                new DataColumn("Price", typeof(decimal)),
                new DataColumn("Quantity", typeof(float)),
                new DataColumn("ProductOrder", typeof(int)),
                new DataColumn("LocationID", typeof(long)),
                new DataColumn("RegisterID", typeof(long)),
                new DataColumn("EmployeeID", typeof(long)),
                new DataColumn("TypeID", typeof(long)),
                new DataColumn("BusinessDayKey", typeof(int)),
                new DataColumn("BusinessTimeKey", typeof(Int16)),
                new DataColumn("BusinessTimeExtKey", typeof(Int16)),
                new DataColumn("ParentID", typeof(long)),
                new DataColumn("CorrectionTypeID", typeof(long))
            });

            productItems.ForEach(p => dataTable.Rows.Add(
                p.Transaction.ID,
                p.Product.ID,
                p.Amount,
                p.Price,
                p.Quantity,
                p.Order,
                p.Transaction.Location.ID,
                p.Transaction.Register.ID,
                p.Transaction.Employee.ID,
                (long)p.Transaction.Type,
                p.Transaction.BusinessDayKey,
                p.Transaction.BusinessTimeKey,
                p.Transaction.BusinessTimeExtKey,
                p.Parent?.ID,
                (long)p.CorrectionType));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@TransactionProducts", dataTable.AsTableValuedParameter("[Parser].[TransactionProducts_v2]"));

            return parameters;
        }
        /// <summary>
        /// Derives each transaction's key from BusinessDate instead of reading BusinessDayKey. The
        /// date is formatted as yyyyMMdd and parsed as an int. Any four-digit year gives at most
        /// 99991231, well below int.MaxValue (2147483647), so the conversion cannot overflow.
        /// </summary>
        internal static DynamicParameters BusinessDayKeyAndId(long processID, ICollection<Transaction> transactions)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("ID", typeof(long)),
                new DataColumn("BusinessDayKey", typeof(int)),
            });

            transactions.ForEach(t => dataTable.Rows.Add(t.ID, Convert.ToInt32(t.BusinessDate.ToString("yyyyMMdd"))));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            // "Keys" has no leading @. Dapper binds it the same way as "@Keys".
            parameters.Add("Keys", dataTable.AsTableValuedParameter("[Parser].[IDAndBusinessDayKey]"));

            return parameters;
        }
        /// <summary>
        /// Overload for key pairs that are already computed.
        /// </summary>
        internal static DynamicParameters BusinessDayKeyAndId(long processID, IEnumerable<(Int64 ID, Int32 BusinessDayKey)> idsAndBdk)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("ID", typeof(long)),
                new DataColumn("BusinessDayKey", typeof(int)),
            });

            // Pairs are copied unchanged into the same [Parser].[IDAndBusinessDayKey] layout.
            // Duplicate pairs produce duplicate rows.
            idsAndBdk.ForEach(idsbdk => dataTable.Rows.Add(idsbdk.ID, idsbdk.BusinessDayKey));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("Keys", dataTable.AsTableValuedParameter("[Parser].[IDAndBusinessDayKey]"));

            return parameters;
        }
        /// <summary>
        /// Discount lines follow the same denormalised pattern as ProductItemsInsert, without the
        /// correction type. Quantity is an int here rather than a float. Transaction, its Location,
        /// Register and Employee, and Discount must all be set, while Parent may be null.
        /// </summary>
        internal static DynamicParameters DiscountItemInsert(Int64 processID, IEnumerable<DiscountItem> discounts)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("TransactionID", typeof(long)),
                new DataColumn("DiscountID", typeof(long)),
                new DataColumn("Amount", typeof(decimal)),
                new DataColumn("Quantity", typeof(int)),
                new DataColumn("DiscountOrder", typeof(int)),
                new DataColumn("LocationID", typeof(long)),
                new DataColumn("RegisterID", typeof(long)),
                new DataColumn("EmployeeID", typeof(long)),
                new DataColumn("TypeID", typeof(long)),
                new DataColumn("BusinessDayKey", typeof(int)),
                new DataColumn("BusinessTimeKey", typeof(Int16)),
                new DataColumn("BusinessTimeExtKey", typeof(Int16)),
                new DataColumn("ParentID", typeof(long))
            });

            discounts.ForEach(d => dataTable.Rows.Add(
                d.Transaction.ID,
                d.Discount.ID,
                d.Amount,
                d.Quantity,
                d.Order,
                d.Transaction.Location.ID,
                d.Transaction.Register.ID,
                d.Transaction.Employee.ID,
                (long)d.Transaction.Type,
                d.Transaction.BusinessDayKey,
                d.Transaction.BusinessTimeKey,
                d.Transaction.BusinessTimeExtKey,
                d.Parent?.ID));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@TransactionDiscounts", dataTable.AsTableValuedParameter("[Parser].[TransactionDiscounts]"));

            return parameters;
        }
        /// <summary>
        /// Tax lines carry no quantity or parent. Apart from that, the transaction fields are
        /// copied in the same order as for products and discounts.
        /// </summary>
        internal static DynamicParameters TaxItemInsert(Int64 processID, ICollection<PrisaZa.BriteFen.Objects.Taxes.TaxItem> taxItems)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("TransactionID", typeof(long)),
                new DataColumn("TaxID", typeof(long)),
                new DataColumn("Amount", typeof(decimal)),
                new DataColumn("TaxOrder", typeof(int)),
                new DataColumn("LocationID", typeof(long)),
                new DataColumn("RegisterID", typeof(long)),
                new DataColumn("EmployeeID", typeof(long)),
                new DataColumn("TypeID", typeof(long)),
                new DataColumn("BusinessDayKey", typeof(int)),
                new DataColumn("BusinessTimeKey", typeof(Int16)),
                new DataColumn("BusinessTimeExtKey", typeof(Int16))
            });

            taxItems.ForEach(p => dataTable.Rows.Add(
                p.Transaction.ID,
                p.Tax.ID,
                p.Amount,
                p.Order,
                p.Transaction.Location.ID,
                p.Transaction.Register.ID,
                p.Transaction.Employee.ID,
                (long)p.Transaction.Type,
                p.Transaction.BusinessDayKey,
                p.Transaction.BusinessTimeKey,
                p.Transaction.BusinessTimeExtKey));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@TransactionTaxes", dataTable.AsTableValuedParameter("[Parser].[TransactionTaxes]"));

            return parameters;
        }
        /// <summary>
        /// Payment lines add Change and Tip after Amount. Payment and the full Transaction chain
        /// must be non-null.
        /// </summary>
        internal static DynamicParameters PaymentItemInsert(Int64 processID, IEnumerable<PrisaZa.BriteFen.Objects.Payments.PaymentItem> paymentItems)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("TransactionID", typeof(long)),
                new DataColumn("PaymentID", typeof(long)),
                new DataColumn("Amount", typeof(decimal)),
                new DataColumn("Change", typeof(decimal)),
                new DataColumn("Tip", typeof(decimal)),
                new DataColumn("PaymentOrder", typeof(int)),
                new DataColumn("LocationID", typeof(long)),
                new DataColumn("RegisterID", typeof(long)),
                new DataColumn("EmployeeID", typeof(long)),
                new DataColumn("TypeID", typeof(long)),
                new DataColumn("BusinessDayKey", typeof(int)),
                new DataColumn("BusinessTimeKey", typeof(Int16)),
                new DataColumn("BusinessTimeExtKey", typeof(Int16))
            });

            paymentItems.ForEach(p => dataTable.Rows.Add(
                p.Transaction.ID,
                p.Payment.ID,
                p.Amount,
                p.Change,
                p.Tip,
                p.Order,
                p.Transaction.Location.ID,
                p.Transaction.Register.ID,
                p.Transaction.Employee.ID,
                (long)p.Transaction.Type,
                p.Transaction.BusinessDayKey,
                p.Transaction.BusinessTimeKey,
                p.Transaction.BusinessTimeExtKey));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@TransactionPayments", dataTable.AsTableValuedParameter("[Parser].[TransactionPayments_v2]"));

            return parameters;
        }
        internal static DynamicParameters CashOperationPaymentItemInsert(Int64 processID, ICollection<PrisaZa.BriteFen.Objects.Payments.CashOperationPaymentItem> paymentItems)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("TransactionID", typeof(long)),
                new DataColumn("PaymentID", typeof(long)),
                new DataColumn("Amount", typeof(decimal)),
                new DataColumn("Change", typeof(decimal)),
                new DataColumn("Tip", typeof(decimal)),
                new DataColumn("PaymentOrder", typeof(int)),
                new DataColumn("LocationID", typeof(long)),
                new DataColumn("RegisterID", typeof(long)),
                new DataColumn("EmployeeID", typeof(long)),
                new DataColumn("TypeID", typeof(long)),
                new DataColumn("BusinessDayKey", typeof(int)),
                new DataColumn("BusinessTimeKey", typeof(Int16)),
                new DataColumn("BusinessTimeExtKey", typeof(Int16))
            });

            paymentItems.ForEach(p => dataTable.Rows.Add(
                p.CashOperation.ID,
                p.Payment.ID,
                p.Amount,
                p.Change,
                p.Tip,
                p.Order,
                p.CashOperation.Location.ID,
                p.CashOperation.Register.ID,
                p.CashOperation.Employee.ID,
                (long)p.CashOperation.Type,
                p.CashOperation.BusinessDayKey,
                p.CashOperation.BusinessTimeKey,
                p.CashOperation.BusinessTimeExtKey));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@TransactionPayments", dataTable.AsTableValuedParameter("[Parser].[TransactionPayments_v2]"));

            return parameters;
        }
        internal static DynamicParameters ProductItemsCacheInsert(Int64 processID, ICollection<ProductItem> productItems, bool isDeleted = false)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("TransactionID", typeof(long)),
                new DataColumn("ProductID", typeof(long)),
                new DataColumn("Amount", typeof(decimal)),
                new DataColumn("Price", typeof(decimal)),
                new DataColumn("Quantity", typeof(float)),
                new DataColumn("ProductOrder", typeof(int)),
                new DataColumn("LocationID", typeof(long)),
                new DataColumn("RegisterID", typeof(long)),
                new DataColumn("EmployeeID", typeof(long)),
                new DataColumn("TypeID", typeof(long)),
                new DataColumn("BusinessDayKey", typeof(int)),
                new DataColumn("BusinessTimeKey", typeof(Int16)),
                new DataColumn("BusinessTimeExtKey", typeof(Int16)),
                new DataColumn("ParentID", typeof(long)),
                new DataColumn("IsCorrected", typeof(bool)),
                new DataColumn("CorrectionTypeID", typeof(long)),
                new DataColumn("TransactionDefinitionID", typeof(long)),
                new DataColumn("CreatedBy", typeof(long)),
            });

            productItems.ForEach(p => dataTable.Rows.Add(
                p.Transaction.ID,
                p.Product.ID,
                p.Amount,
                p.Price,
                p.Quantity,
                p.Order,
                p.Transaction.Location.ID,
                p.Transaction.Register.ID,
                p.Transaction.Employee.ID,
                (long)p.Transaction.Type,
                p.Transaction.BusinessDayKey,
                p.Transaction.BusinessTimeKey,
                p.Transaction.BusinessTimeExtKey,
                p.Parent?.ID,
                isDeleted,
                (long)p.CorrectionType,
                p.Transaction.DefinitionID,
                processID));

            var parameters = new DynamicParameters();
            parameters.Add("@TransactionProducts", dataTable.AsTableValuedParameter("[ParserCache].[TransactionProducts]"));

            return parameters;
        }
        /// <summary>
        /// Transaction receipts add BusinessTimeKey and Comment to the report-receipt layout.
        /// ReceiptObject.ID fills TransactionID and must be non-null.
        /// </summary>
        internal static DynamicParameters ReceiptInsert(long processID, ICollection<Receipt> receipts)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("ID", typeof(long)),
                new DataColumn("TransactionID", typeof(long)),
                new DataColumn("String", typeof(string)),
                new DataColumn("BusinessDayKey", typeof(int)),
                new DataColumn("BusinessTimeKey", typeof(Int16)),
                new DataColumn("Comment", typeof(string))
            });

            receipts.ForEach(r => dataTable.Rows.Add(
                r.ID,
                r.ReceiptObject.ID,
                r.Body,
                r.ReceiptObject.BusinessDayKey,
                r.ReceiptObject.BusinessTimeKey,
                r.Comment));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@Receipts", dataTable.AsTableValuedParameter("[Parser].[TransactionReceipts_v2]"));

            return parameters;
        }
        /// <summary>
        /// Produces exactly the same columns, table type and parameter name as ActionInsert, so the
        /// two results are interchangeable.
        /// </summary>
        internal static DynamicParameters TransactionActionInsert(Int64 processID, ICollection<TransactionAction> actions)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("TransactionID", typeof(Int64)),
                new DataColumn("ActionID", typeof(Int64)),                
                new DataColumn("EmployeeID", typeof(Int64)),
                new DataColumn("RegisterID", typeof(Int64)),
                new DataColumn("LocationID", typeof(Int64)),
                new DataColumn("TypeID", typeof(Int64)),
                new DataColumn("Count", typeof(Int16)),
                new DataColumn("Order", typeof(Int16)),
                new DataColumn("Description", typeof(string)),
                new DataColumn("Value", typeof(string)),
                new DataColumn("ValueID", typeof(Int64)),
                new DataColumn("Duration", typeof(Int32)),
                new DataColumn("BusinessDayKey", typeof(int)),
                new DataColumn("BusinessTimeKey", typeof(Int16)),
                new DataColumn("BusinessTimeExtKey", typeof(Int16)),
                new DataColumn("ActionDateTime", typeof(DateTime)),
                new DataColumn("VideoDateTime", typeof(DateTime))
            });

            actions.ForEach(a => dataTable.Rows.Add(
                a.Transaction.ID,
                a.ID,
                a.Transaction.Employee.ID,
                a.Transaction.Register.ID,
                a.Transaction.Location.ID,
                (long)a.Transaction.Type,
                a.Count,
                a.Order,
                a.Description,
                a.Value,
                a.ValueID,
                a.Duration,
                a.Transaction.BusinessDayKey,
                a.Transaction.BusinessTimeKey,
                a.Transaction.BusinessTimeExtKey,
                a.ActionDateTime,
                a.VideoDateTime));

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@TransactionActions", dataTable.AsTableValuedParameter("[Parser].[TransactionActions]"));

            return parameters;
        }
        internal static DynamicParameters DiscountItemsCacheInsert(Int64 processID, IEnumerable<DiscountItem> discountItems, bool isDeleted = false)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("TransactionID", typeof(long)),
                new DataColumn("DiscountID", typeof(long)),
                new DataColumn("Amount", typeof(decimal)),
                new DataColumn("Quantity", typeof(int)),
                new DataColumn("DiscountOrder", typeof(int)),
                new DataColumn("LocationID", typeof(long)),
                new DataColumn("RegisterID", typeof(long)),
                new DataColumn("EmployeeID", typeof(long)),
                new DataColumn("TypeID", typeof(long)),
                new DataColumn("BusinessDayKey", typeof(int)),
                new DataColumn("BusinessTimeKey", typeof(Int16)),
                new DataColumn("BusinessTimeExtKey", typeof(Int16)),
                new DataColumn("ParentID", typeof(long)),
                new DataColumn("IsCorrected", typeof(bool)),
                new DataColumn("TransactionDefinitionID", typeof(long)),
                new DataColumn("CreatedBy", typeof(long)),
            });

            discountItems.ForEach(d => dataTable.Rows.Add(
                d.Transaction.ID,
                d.Discount.ID,
                d.Amount,
                d.Quantity,
                d.Order,
                d.Transaction.Location.ID,
                d.Transaction.Register.ID,
                d.Transaction.Employee.ID,
                (long)d.Transaction.Type,
                d.Transaction.BusinessDayKey,
                d.Transaction.BusinessTimeKey,
                d.Transaction.BusinessTimeExtKey,
                d.Parent?.ID,
                isDeleted,
                d.Transaction.DefinitionID,
                processID));

            var parameters = new DynamicParameters();
            parameters.Add("@TransactionDiscounts", dataTable.AsTableValuedParameter("[ParserCache].[TransactionDiscounts]"));

            return parameters;
        }
        /// <summary>
        /// One row per transaction for [Parser].[TransactionProperties_v6]. Quantities use double
        /// columns and amounts use decimal columns. IsPrePaid and IsPaidOut are passed as they are,
        /// so false stays false, unlike the flags in TransactionInsert. Duration is an int column.
        /// </summary>
        internal static DynamicParameters TransactionPropertiesInsert(Int64 processID, ICollection<Transaction> transactions)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("TransactionID", typeof(long)),
                new DataColumn("BusinessDayKey", typeof(int)),
                new DataColumn("BusinessTimeKey", typeof(Int16)),
                new DataColumn("BusinessTimeExtKey", typeof(Int16)),

                new DataColumn("CanceledOrVoidedItemsQuantity", typeof(double)),
                new DataColumn("CanceledOrVoidedItemsAmount", typeof(decimal)),

                new DataColumn("CanceledItemsQuantity", typeof(double)),
                new DataColumn("CanceledItemsAmount", typeof(decimal)),

                new DataColumn("VoidedItemsQuantity", typeof(double)),
                new DataColumn("VoidedItemsAmount", typeof(decimal)),

                new DataColumn("CorrectedDiscountsQuantity", typeof(double)),
                new DataColumn("CorrectedDiscountsAmount", typeof(decimal)),

                new DataColumn("ManualSaleQuantity", typeof(double)),
                new DataColumn("ManualSaleAmount", typeof(decimal)),

                new DataColumn("ReopensCount", typeof(Int32)),
                new DataColumn("Duration", typeof(int)),
                new DataColumn("IsPrePaid", typeof(bool)),
                new DataColumn("IsPaidOut", typeof(bool))

            });

            foreach (var transaction in transactions)
                dataTable.Rows.Add(
                    transaction.ID,
                    transaction.BusinessDayKey,
                    transaction.BusinessTimeKey,
                    transaction.BusinessTimeExtKey,
                    transaction.CanceledOrVoidedItemsQuantity,
                    transaction.CanceledOrVoidedItemsAmount,
                    transaction.CanceledItemsQuantity,
                    transaction.CanceledItemsAmount,
                    transaction.VoidedItemsQuantity,
                    transaction.VoidedItemsAmount,
                    transaction.CorrectedDiscountsQuantity,
                    transaction.CorrectedDiscountsAmount,
                    transaction.ManualSaleQuantity,
                    transaction.ManualSaleAmount,
                    transaction.ReopensCount,
                    transaction.Duration,
                    transaction.IsPrePaid,
                    transaction.IsPaidOut);

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processID, DbType.Int64);
            parameters.Add("@TransactionProperties", dataTable.AsTableValuedParameter("[Parser].[TransactionProperties_v6]"));

            return parameters;
        }
        /// <summary>
        /// Only the list of business day keys is sent, with no process ID. An empty sequence
        /// produces a table with zero rows.
        /// </summary>
        internal static DynamicParameters PartitionReprocess(IEnumerable<Int32> businessDayKeys)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("BusinessDayKey", typeof(Int32))
            });

            businessDayKeys.ForEach(b => dataTable.Rows.Add(b));

            var parameters = new DynamicParameters();
            parameters.Add("@BusinessDayKeys", dataTable.AsTableValuedParameter("[ParserCache].[OLAPReprocessData]"));

            return parameters;
        }
        /// <summary>
        /// Each reference links a raw message (ID, source table name and creation time) to the
        /// parsed object built from it (ID, business day, location and target table).
        /// DbParserObject and its Location must be set.
        /// </summary>
        internal static DynamicParameters PrepareReferences(long processId, IEnumerable<MessageReference> references)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("RawDataID", typeof(long)),
                new DataColumn("RawDataTable", typeof(string)),
                new DataColumn("ObjectID", typeof(long)),
                new DataColumn("BusinessDayKey", typeof(int)),
                new DataColumn("LocationID", typeof(long)),
                new DataColumn("ObjectTable", typeof(string)),
                new DataColumn("ParserType", typeof(string)),
                new DataColumn("RawDataCreatedOn", typeof(DateTime)),
            });

            foreach (var reference in references)
                dataTable.Rows.Add(
                    reference.MessageId,
                    reference.InTableName,
                    reference.DbParserObject.ID,
                    reference.DbParserObject.BusinessDayKey,
                    reference.DbParserObject.Location.ID,
                    reference.OutTableName,
                    reference.ParserType,
                    reference.MessageCreatedOn);

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processId, DbType.Int64);
            parameters.Add("@MessageReferences", dataTable.AsTableValuedParameter("[Parser].[MessageReferences]"));

            return parameters;
        }
        /// <summary>
        /// Single bigint scalar with the register model ID.
        /// </summary>
        internal static DynamicParameters RegisterModelId(long registerModelId)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@RegisterModelID", registerModelId, DbType.Int64);

            return parameters;
        }
        /// <summary>
        /// Builds a DynamicParameters like the other methods but returns it as object, so callers
        /// get no DynamicParameters members without a cast. BusinessDayKey is a long column here,
        /// while the other tables use int. The RegisterEventType enum is cast to long.
        /// </summary>
        public static object RegisterEventInsert(Int64 processId, ICollection<RegisterEvent> registerEvents)
        {
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("BusinessDayKey", typeof(long)),
                new DataColumn("LocationID", typeof(long)),
                new DataColumn("RegisterID", typeof(long)),
                new DataColumn("EventTypeID", typeof(long)),
                new DataColumn("Date", typeof(DateTime)),
                 new DataColumn("VideoDateTime", typeof(DateTime))
            });

            foreach (var registerEvent in registerEvents)
                dataTable.Rows.Add(registerEvent.BusinessDayKey,
                                    registerEvent.Location.ID,
                                    registerEvent.Register.ID,
                                    (long)registerEvent.RegisterEventType,
                                    registerEvent.Date,
                                    registerEvent.VideoDateTime);

            var parameters = new DynamicParameters();
            parameters.Add("@ProcessID", processId, DbType.Int64);
            parameters.Add("@RegisterEvents", dataTable.AsTableValuedParameter("[Parser].[RegisterEvents]"));

            return parameters;
        }
    }
}
