/*
 * Unit tests for the database layer with no live server. Most tests fill an in-memory DataTable
 * and hand its reader to FACTORY, which either builds a new object from the current row or copies
 * the row's ID onto the matching object in an existing list. Two tests check that PARAMS.MESSAGE
 * turns messages and keys into table-valued SqlParameters. The last two check which SQL statements
 * SqlRepositoryFactory returns for each parser type. Each test creates its own readers and tables,
 * so no state is shared between tests.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using PrisaZa.BriteFen.Database;
using PrisaZa.BriteFen.Database.SQLRepository;
using PrisaZa.BriteFen.Database.SQLRepository.Enums;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Discounts;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Products;
using PrisaZa.BriteFen.Objects.Reports;
using Xunit;

namespace PrisaZa.DbTests
{
    public class FactoryAndParamsTests
    {
        /// <summary>
        /// Create2 reads one row into a Message. The values below check that Body and DataType are
        /// trimmed, that DBNull becomes null, that the int UTC column lands in the long Utc
        /// property, and that the new message starts in PROCESSING status.
        /// </summary>
        [Fact]
        public void RawDataRowBecomesAMessageTheParserClaims()
        {
            var utcTime = new DateTime(2026, 1, 2, 10, 0, 0);
            var table = new DataTable();
            table.Columns.Add("ID", typeof(long));
            table.Columns.Add("Body", typeof(string));
            table.Columns.Add("UTC", typeof(int));
            table.Columns.Add("UTCTime", typeof(DateTime));
            table.Columns.Add("DataType", typeof(string));
            table.Columns.Add("Source", typeof(string));
            table.Columns.Add("LocalTime", typeof(DateTime));
            // The leading spaces and trailing CRLF in Body, the padded DataType and the DBNull
            // Source are the inputs the trimming and null assertions further down depend on.
            table.Rows.Add(7L, "  <Sale/>\r\n", 120, utcTime, " SICOM ", DBNull.Value, utcTime.AddHours(2));

            Message message;
            using (var reader = table.CreateDataReader())
            {
                // A new reader sits before the first row, so Read must be called before the
                // factory can read any column.
                reader.Read();
                message = FACTORY.Create2<Message>(reader);
            }

            Assert.Equal(7L, message.ID);
            Assert.Equal("<Sale/>", message.Body);
            Assert.Equal("SICOM", message.DataType);
            Assert.Null(message.Source);
            Assert.Equal(120L, message.Utc);
            Assert.Equal(utcTime, message.UtcTime);
            Assert.Equal(utcTime.AddHours(2), message.LocalTime);
            // ParserControllerModule parses only messages still in this status.
            Assert.Equal(MessageStatus.PROCESSING, message.Status);
        }

        /// <summary>
        /// Create with two lookup lists resolves LocationID and ModelID to the objects already
        /// loaded under those keys. It also adds the new controller to its location's Controllers,
        /// which the last assertion checks with Single.
        /// </summary>
        [Fact]
        public void ControllerRowIsLinkedToItsLoadedLocationAndModel()
        {
            var location = new Location { ID = 3 };
            var model = new ControllerModel { ID = 5 };
            var locations = new ConcurrentSortedList<long, Location>();
            locations.Add(3, location);
            var models = new ConcurrentSortedList<long, ControllerModel>();
            models.Add(5, model);
            var guid = Guid.NewGuid();
            var table = new DataTable();
            // The ID columns are typed long so their values match the long keys of the two sorted
            // lists.
            foreach (var c in new[] { "ID", "LocationID", "ModelID" }) table.Columns.Add(c, typeof(long));
            table.Columns.Add("GUID", typeof(Guid));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("ControllerInterfaceURL", typeof(string));
            table.Rows.Add(11L, 3L, 5L, guid, "C1", "http://127.0.0.1/");

            Controller controller;
            using (var reader = table.CreateDataReader())
            {
                reader.Read();
                controller = FACTORY.Create<Controller, Location, ControllerModel>(reader, locations, models);
            }

            Assert.Same(location, controller.Location);
            Assert.Same(model, controller.Model);
            Assert.Equal(guid, controller.GUID);
            Assert.Same(controller, location.Controllers.Single());
        }

        /// <summary>
        /// The two products share PLU, subcategory, register model and brand, and differ only in
        /// IsMealSet. Because the meal-set row comes first, a correct result shows that the flags
        /// choose the target, not the row order.
        /// </summary>
        [Fact]
        public void ProductMergeRowsGoToTheProductWithTheSameFlags()
        {
            var (sub, model, brand) = (new ProductSubCategory { ID = 2 }, new RegisterModel { ID = 3 }, new Brand { ID = 4 });
            var plain = new Product { PLU = "10", SubCategory = sub, RegisterModel = model, Brand = brand };
            var mealSet = new Product { PLU = "10", SubCategory = sub, RegisterModel = model, Brand = brand, IsMealSet = true };
            var table = new DataTable();
            foreach (var c in new[] { "ProductID", "SubCategoryID", "RegisterModelID", "BrandID" }) table.Columns.Add(c, typeof(long));
            table.Columns.Add("PLU", typeof(string));
            table.Columns.Add("IsMealSet", typeof(bool));
            table.Columns.Add("IsModifier", typeof(bool));
            table.Rows.Add(21L, 2L, 3L, 4L, "10", true, DBNull.Value);
            // The DBNull IsMealSet in this row must match the plain product, so a null flag is
            // treated the same as false.
            table.Rows.Add(20L, 2L, 3L, 4L, "10", DBNull.Value, DBNull.Value);

            using (var reader = table.CreateDataReader())
                while (reader.Read()) FACTORY.Update(reader, new[] { plain, mealSet });

            Assert.Equal((20L, 21L), (plain.ID, mealSet.ID));
        }

        /// <summary>
        /// This is the discount version of the product test. The discounts share name, category,
        /// model and brand, and only IsTransactionDiscount separates them; the DBNull row must go
        /// to the item discount.
        /// </summary>
        [Fact]
        public void DiscountMergeRowsGoToTheDiscountWithTheSameTransactionFlag()
        {
            var (category, model, brand) = (new DiscountCategory { ID = 2 }, new RegisterModel { ID = 3 }, new Brand { ID = 4 });
            var item = new Discount { Name = "STAFF", Category = category, RegisterModel = model, Brand = brand };
            var whole = new Discount { Name = "STAFF", Category = category, RegisterModel = model, Brand = brand, IsTransactionDiscount = true };
            var table = new DataTable();
            foreach (var c in new[] { "DiscountID", "CategoryID", "RegisterModelID", "BrandID" }) table.Columns.Add(c, typeof(long));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("IsTransactionDiscount", typeof(bool));
            table.Rows.Add(41L, 2L, 3L, 4L, "STAFF", true);
            table.Rows.Add(40L, 2L, 3L, 4L, "STAFF", DBNull.Value);

            using (var reader = table.CreateDataReader())
                while (reader.Read()) FACTORY.Update(reader, new[] { item, whole });

            Assert.Equal((40L, 41L), (item.ID, whole.ID));
        }

        /// <summary>
        /// The two reports share Key and Location and differ only by register. The rows come in
        /// reverse order, so RegisterID alone must route 30 to register 5 and 31 to register 6.
        /// </summary>
        [Fact]
        public void ReportMergeRowsWithOneKeyGoToTheReportOfTheirRegister()
        {
            var location = new Location { ID = 1 };
            var first = new Report { Key = "Z", Location = location, Register = new Register { ID = 5 } };
            var second = new Report { Key = "Z", Location = location, Register = new Register { ID = 6 } };
            var table = new DataTable();
            foreach (var c in new[] { "ReportID", "LocationID", "RegisterID", "ReportTypeID" }) table.Columns.Add(c, typeof(long));
            table.Columns.Add("BusinessDayKey", typeof(int));
            table.Columns.Add("Key", typeof(string));
            table.Rows.Add(31L, 1L, 6L, 0L, 0, "Z");
            table.Rows.Add(30L, 1L, 5L, 0L, 0, "Z");

            using (var reader = table.CreateDataReader())
                while (reader.Read()) FACTORY.Update(reader, new[] { first, second });

            Assert.Equal((30L, 31L), (first.ID, second.ID));
        }

        /// <summary>
        /// Update sends the process ID as a scalar and the messages as a structured parameter of
        /// table type [Parser].[Messages]. UpdateAsSent sends the keys as a [Parser].[Keys] table.
        /// </summary>
        [Fact]
        public void MessageStatusesAndSentKeysGoAsTableValuedParameters()
        {
            var messages = new[]
            {
                new Message { ID = 1, Status = MessageStatus.PARSED },
                new Message { ID = 2, Status = MessageStatus.PREPARSER_ERROR_INVALID_XML }
            };

            var update = PARAMS.MESSAGE.Update(42, messages);
            // The -1 key is included to show that the key table copies every key in the given
            // order and drops none.
            var sent = PARAMS.MESSAGE.UpdateAsSent(42, new[] { 1L, -1L });

            Assert.Equal(42L, update.Single(p => p.ParameterName == "@ProcessID").Value);
            var tvp = update.Single(p => p.ParameterName == "@Messages");
            Assert.Equal(SqlDbType.Structured, tvp.SqlDbType);
            Assert.Equal("[Parser].[Messages]", tvp.TypeName);
            // The Status column is read as int, so the table carries each status as the enum's
            // integer value rather than its name.
            var rows = ((DataTable)tvp.Value).Rows.Cast<DataRow>().Select(r => ((long)r["ID"], (int)r["Status"]));
            Assert.Equal(new[] { (1L, 1), (2L, 3001) }, rows);

            var keys = sent.Single(p => p.ParameterName == "@Keys");
            Assert.Equal("[Parser].[Keys]", keys.TypeName);
            Assert.Equal(new[] { 1L, -1L }, ((DataTable)keys.Value).Rows.Cast<DataRow>().Select(r => (long)r["ID"]));
        }

        [Fact]
        public void RepositoryFactoryHandsOutTheParsersStatementSet()
        {
            // IXNOLIN is expected to map to the SNS statement set, while UNKNOWN is expected to
            // map to a repository that has no statements.
            var sns = SqlRepositoryFactory.CreateSqlRepository(ParserType.IXNOLIN);
            var none = SqlRepositoryFactory.CreateSqlRepository(ParserType.UNKNOWN);

            Assert.Contains("[IN].[SNS_CashOperations]", sns.GetQuery(MessageType.CASH_OPERATION, QueryType.SELECT));
            // SNS supplies no action statements.
            Assert.Equal(string.Empty, sns.GetQuery(MessageType.ACTION, QueryType.SELECT));
            // Assert.All passes on an empty sequence, so NotEmpty is needed first to make the next
            // check mean something.
            Assert.NotEmpty(sns.GetQueries(QueryType.VERIFY));
            Assert.All(sns.GetQueries(QueryType.VERIFY), q => Assert.Contains("[IN].[SNS_", q));

            // A parser type with no statements yields an empty string from GetQuery and an empty
            // collection from GetQueries; the test expects no exception and no null.
            Assert.Equal(string.Empty, none.GetQuery(MessageType.TRANSACTION, QueryType.SELECT));
            Assert.Empty(none.GetQueries(QueryType.UPDATE));
        }

        [Fact]
        public void MicrosVerifyReleasesClaimsOfCashOperationsAndTimeClocksToo()
        {
            // The Micros verify set must include statements for the cash-operation and time-clock
            // tables as well as for the other message tables.
            var verify = SqlRepositoryFactory.CreateSqlRepository(ParserType.MICROS).GetQueries(QueryType.VERIFY);

            // Only verify statements reset ProcessID; without them claimed rows stay claimed.
            Assert.Contains(verify, q => q.Contains("[IN].[Micros_CashOperations]"));
            Assert.Contains(verify, q => q.Contains("[IN].[Micros_TimeClocks]"));
        }
    }
}
