/*
 * Static lookups that each pick one domain object out of an in-memory sequence. Most of them pass
 * the search text through RemoveSpecialCharacters and compare the result case-insensitively with a
 * name, number or PLU. They may also narrow the match by register model, brand, category or
 * location, then order by ID and take the first. So when several items match, the one with the
 * lowest ID wins, and null comes back when none match. The overloads driven by SearchBy switch
 * between strategies and throw NotSupportedException for any other enum value. The class holds no
 * state between calls.
 */
using PrisaZa.BriteFen.Objects.Actions;
using PrisaZa.BriteFen.Objects.Discounts;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Payments;
using PrisaZa.BriteFen.Objects.Products;
using PrisaZa.BriteFen.Objects.Reports;
using PrisaZa.BriteFen.Objects.Splits;
using PrisaZa.BriteFen.Objects.Tables;
using PrisaZa.BriteFen.Objects.Taxes;
using PrisaZa.BriteFen.Objects.Transactions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrisaZa.BriteFen.Objects
{
    public static class SearchEngine
    {
        /// <summary>
        /// Unlike its siblings, this uses case-sensitive Equals on the cleaned name and does no
        /// ordering. It returns the first match in the sequence's own order, scoped to the given
        /// register model's ID.
        /// </summary>
        public static ReportType SearchReportType(ParserType parser, IEnumerable<ReportType> reportTypes, RegisterModel registerModel, string name)
        {
            string cleanedValue = name.RemoveSpecialCharacters();
            return reportTypes.FirstOrDefault(x => x.RegisterModelID == registerModel.ID && x.Name.Equals(cleanedValue));
        }

        /// <summary>
        /// If two actions are both named "Void" with IDs 12 and 5, the OrderBy makes this return ID
        /// 5, whatever order the sequence held them in.
        /// </summary>
        public static TransactionAction SearchAction(ParserType parser, IEnumerable<TransactionAction> actions, string name)
        {
            string cleanedValue = name.RemoveSpecialCharacters();
            return actions.Where(a => string.Equals(a.Name, cleanedValue, StringComparison.OrdinalIgnoreCase)).OrderBy(o => o.ID).FirstOrDefault();
        }

        /// <summary>
        /// Matches the cleaned number against NumberRaw, ignoring case; the lowest ID wins on
        /// duplicates.
        /// </summary>
        public static Transaction Searchtransaction(ParserType parser, IEnumerable<Transaction> transactions, string number)
        {
            string cleanedValue = number.RemoveSpecialCharacters();
            return transactions.Where(a => string.Equals(a.NumberRaw, cleanedValue, StringComparison.OrdinalIgnoreCase)).OrderBy(o => o.ID).FirstOrDefault();
        }

        public static Brand SearchBrand(ParserType parser, IEnumerable<Brand> brands, string pattern)
        {
            string cleanedValue = pattern.RemoveSpecialCharacters();
            return brands.Where(b => string.Equals(b.Name, cleanedValue, StringComparison.OrdinalIgnoreCase)).OrderBy(o => o.ID).FirstOrDefault();
        }

        /// <summary>
        /// Plain ID lookup with no ordering, since at most the first item with that ID in sequence
        /// order is taken.
        /// </summary>
        public static Controller SearchControllerById(ParserType parser, IEnumerable<Controller> controllers, long id)
        {
            return controllers.FirstOrDefault(c => c.ID == id);
        }

        /// <summary>
        /// The optional arguments default to the ControllerModel constants, so a bare call with
        /// SearchBy.ID looks up DEFAULT_MODEL_ID. A bare call with SearchBy.NAME looks up
        /// DEFAULT_MODEL.
        /// </summary>
        public static ControllerModel SearchControllerModel(ParserType parser, IEnumerable<ControllerModel> models, SearchBy searchBy, long idPattern = ControllerModel.DEFAULT_MODEL_ID, string pattern = ControllerModel.DEFAULT_MODEL)
        {
            ControllerModel model = null;

            switch (searchBy) {
                // Only idPattern is used here; pattern is ignored for this branch.
                case SearchBy.ID: model = models.Where(m => m.ID == idPattern).OrderBy(o => o.ID).FirstOrDefault(); break;
                case SearchBy.NAME:
                    // Only pattern is used in this branch; idPattern has no effect.
                    string cleanedValue = pattern.RemoveSpecialCharacters();
                    model = models.Where(m => string.Equals(m.Name, cleanedValue, StringComparison.OrdinalIgnoreCase)).OrderBy(o => o.ID).FirstOrDefault();
                    break;
                default: throw new NotSupportedException($"Not supported search by: {searchBy}");
            }

            return model;
        }

        /// <summary>
        /// A discount matches only if all four conditions hold: the name, the register model ID,
        /// the brand ID and the transaction-level flag. The same name can therefore resolve to
        /// different discounts for item and transaction scope. The filter reads d.RegisterModel.ID
        /// and d.Brand.ID, so each discount in the sequence needs both references set.
        /// </summary>
        public static Discount SearchDiscount(ParserType parser, IEnumerable<Discount> discounts, string name, long registerModelID, long brandID, bool isTransactionDiscount)
        {
            string cleanedValue = name.RemoveSpecialCharacters();
            return discounts.Where(d => string.Equals(d.Name, cleanedValue, StringComparison.OrdinalIgnoreCase) && d.RegisterModel.ID == registerModelID && d.Brand.ID == brandID && d.IsTransactionDiscount == isTransactionDiscount).OrderBy(o => o.ID).FirstOrDefault();
        }

        public static DiscountCategory SearchDiscountCategory(ParserType parser, IEnumerable<DiscountCategory> categories, string pattern)
        {
            string cleanedValue = pattern.RemoveSpecialCharacters();
            return categories.Where(c => string.Equals(c.Name, cleanedValue, StringComparison.OrdinalIgnoreCase)).OrderBy(o => o.ID).FirstOrDefault();
        }

        public static Employee SearchEmployee(ParserType parser, IEnumerable<Employee> employees, string pattern, Location location)
        {
            string cleanedValue = pattern.RemoveSpecialCharacters();
            // Matches on the employee Number, not a name. Location is compared with ==, so the
            // result depends on whatever equality Location gives that operator.
            return employees.Where(e => string.Equals(e.Number, cleanedValue, StringComparison.OrdinalIgnoreCase) && e.Location == location).OrderBy(o => o.ID).FirstOrDefault();
        }

        public static Manager SearchManager(ParserType parser, IEnumerable<Manager> managers, string pattern, Location location)
        {
            string cleanedValue = pattern.RemoveSpecialCharacters();
            // Same rule as SearchEmployee: number plus location, with the lowest ID winning.
            return managers.Where(m => string.Equals(m.Number, cleanedValue, StringComparison.OrdinalIgnoreCase) && m.Location == location).OrderBy(o => o.ID).FirstOrDefault();
        }

        public static Location SearchLocation(ParserType parser, IEnumerable<Location> locations, string pattern)
        {
            // Here the stored Identification is cleaned and the incoming pattern is compared as
            // given. The caller must pass text already in the cleaned form, or no location will
            // match.
            return locations.Where(l => string.Equals(l.Identification.RemoveSpecialCharacters(), pattern, StringComparison.OrdinalIgnoreCase)).OrderBy(o => o.ID).FirstOrDefault();
        }

        public static Location SearchLocationById(ParserType parser, IEnumerable<Location> locations, long id)
        {
            // Direct ID match in sequence order, with no ordering step.
            return locations.FirstOrDefault(l => l.ID == id);
        }

        public static Payment SearchPayment(ParserType parser, IEnumerable<Payment> payments, string pattern)
        {
            string cleanedValue = pattern.RemoveSpecialCharacters();
            return payments.Where(p => string.Equals(p.Name, cleanedValue, StringComparison.OrdinalIgnoreCase)).OrderBy(o => o.ID).FirstOrDefault();
        }

        /// <summary>
        /// DEFAULT takes the lowest-ID item regardless of its payment. IS_CASH reads
        /// p.Payment.Category.IsCash, so each item reaching that filter needs a Payment and a
        /// Category.
        /// </summary>
        public static PaymentItem SearchPaymentItem(ParserType parser, IEnumerable<PaymentItem> items, SearchBy searchBy)
        {
            PaymentItem item = null;

            switch (searchBy) {
                case SearchBy.DEFAULT: item = items.OrderBy(o => o.ID).FirstOrDefault(); break;
                case SearchBy.IS_CASH: item = items.Where(p => p.Payment.Category.IsCash).OrderBy(o => o.ID).FirstOrDefault(); break;
                default: throw new NotSupportedException($"Not supported search by: {searchBy}");
            }

            return item;
        }

        /// <summary>
        /// When no pattern is given, the search looks for a category named "UNDEFINED" after
        /// cleaning.
        /// </summary>
        public static PaymentCategory SearchPaymentCategory(ParserType parser, IEnumerable<PaymentCategory> categories, string pattern = "UNDEFINED")
        {
            string cleanedValue = pattern.RemoveSpecialCharacters();
            return categories.Where(c => string.Equals(c.Name, cleanedValue, StringComparison.OrdinalIgnoreCase)).OrderBy(o => o.ID).FirstOrDefault();
        }

        public static PaymentCategory SearchPaymentCategory(ParserType parser, IEnumerable<PaymentCategory> categories, SearchBy searchBy)
        {
            PaymentCategory category = null;

            switch (searchBy) {
                case SearchBy.IS_CREDIT_CARD: category = categories.Where(c => c.IsCreditCard).OrderBy(o => o.ID).FirstOrDefault(); break;
                case SearchBy.IS_CASH: category = categories.Where(c => c.IsCash).OrderBy(o => o.ID).FirstOrDefault(); break;
                // DEFAULT does not order by ID. It returns the first category named "OTHER" in
                // sequence order, matched without cleaning.
                case SearchBy.DEFAULT: category = categories.FirstOrDefault(c => string.Equals(c.Name, "OTHER", StringComparison.OrdinalIgnoreCase)); break;
                default: throw new NotSupportedException($"Not supported search by: {searchBy}");
            }

            return category;
        }

        /// <summary>
        /// Both the brand and the register model scope the PLU. The same PLU under another brand or
        /// model is treated as a different product.
        /// </summary>
        public static Product SearchProductByPLU(ParserType parser, IEnumerable<Product> products, string pattern, long registerModelID, long brandID)
        {
            string cleanedValue = pattern.RemoveSpecialCharacters();
            return products.Where(p => p.Brand.ID == brandID && p.RegisterModel.ID == registerModelID && string.Equals(p.PLU, cleanedValue, StringComparison.OrdinalIgnoreCase)).OrderBy(o => o.ID).FirstOrDefault();
        }

        public static Product SearchProductByName(ParserType parser, IEnumerable<Product> products, string pattern, long registerModelID, long brandID)
        {
            string cleanedValue = pattern.RemoveSpecialCharacters();
            return products.Where(p => string.Equals(p.Name, cleanedValue, StringComparison.OrdinalIgnoreCase) && p.RegisterModel.ID == registerModelID && p.Brand.ID == brandID).OrderBy(o => o.ID).FirstOrDefault();
        }

        /// <summary>
        /// Same as SearchProductByPLU, except that only products flagged IsMealSet can match.
        /// </summary>
        public static Product SearchMealSetByPLU(ParserType parser, IEnumerable<Product> products, string pattern, long registerModelID, long brandID)
        {
            string cleanedValue = pattern.RemoveSpecialCharacters();
            return products.Where(p => p.Brand.ID == brandID && p.RegisterModel.ID == registerModelID && p.IsMealSet && string.Equals(p.PLU, cleanedValue, StringComparison.OrdinalIgnoreCase)).OrderBy(o => o.ID).FirstOrDefault();
        }

        /// <summary>
        /// Forwards to the name overload with the fixed category name "GENERAL", so the brand's
        /// GENERAL category is returned if it exists.
        /// </summary>
        public static ProductCategory SearchProductCategory(ParserType parser, IEnumerable<ProductCategory> categories, long brandID)
        {
            return SearchProductCategory(parser, categories, "GENERAL", brandID);
        }

        public static ProductCategory SearchProductCategory(ParserType parser, IEnumerable<ProductCategory> categories, string categoryPattern, long brandID)
        {
            string cleanedValue = categoryPattern.RemoveSpecialCharacters();
            return categories.Where(c => string.Equals(c.Name, cleanedValue, StringComparison.OrdinalIgnoreCase) && c.Brand.ID == brandID).OrderBy(o => o.ID).FirstOrDefault();
        }

        /// <summary>
        /// Only the subcategory name is cleaned. categoryPattern is compared raw, ignoring case,
        /// against the parent category's name, and the brand is read through s.Category.Brand.
        /// </summary>
        public static ProductSubCategory SearchProductSubCategory(ParserType parser, IEnumerable<ProductSubCategory> subcategories, string subcategoryPattern, string categoryPattern, long brandID)
        {
            string cleanedValue = subcategoryPattern.RemoveSpecialCharacters();
            return subcategories.Where(s => string.Equals(s.Name, cleanedValue, StringComparison.OrdinalIgnoreCase) && string.Equals(s.Category.Name, categoryPattern, StringComparison.OrdinalIgnoreCase) && s.Category.Brand.ID == brandID).OrderBy(o => o.ID).FirstOrDefault();
        }

        /// <summary>
        /// Without a category pattern, a subcategory name shared by two categories of one brand
        /// resolves to the lower-ID subcategory.
        /// </summary>
        public static ProductSubCategory SearchProductSubCategory(ParserType parser, IEnumerable<ProductSubCategory> subcategories, string subcategoryPattern, long brandID)
        {
            string cleanedValue = subcategoryPattern.RemoveSpecialCharacters();
            return subcategories.Where(s => string.Equals(s.Name, cleanedValue, StringComparison.OrdinalIgnoreCase) && s.Category.Brand.ID == brandID).OrderBy(o => o.ID).FirstOrDefault();
        }

        /// <summary>
        /// Every branch requires the register's controller to be at the given location. DEFAULT
        /// ignores pattern and returns the lowest-ID register at that location. ID and NUMBER
        /// compare pattern with r.ID or r.Number respectively.
        /// </summary>
        public static Register SearchRegister(ParserType parser, IEnumerable<Register> registers, long pattern, SearchBy searchBy, Location location)
        {
            Register reg = null;

            switch (searchBy) {
                case SearchBy.DEFAULT: reg = registers.Where(r => r.Controller.Location == location).OrderBy(o => o.ID).FirstOrDefault(); break;
                case SearchBy.ID: reg = registers.Where(r => r.ID == pattern && r.Controller.Location == location).OrderBy(o => o.ID).FirstOrDefault(); break;
                case SearchBy.NUMBER: reg = registers.Where(r => r.Number == pattern && r.Controller.Location == location).OrderBy(o => o.ID).FirstOrDefault(); break;
                default: throw new NotSupportedException($"Not supported search by: {searchBy}");
            }

            return reg;
        }

        /// <summary>
        /// Name-based register lookup with the same location rule as the numeric overload.
        /// </summary>
        public static Register SearchRegister(ParserType parser, IEnumerable<Register> registers, string pattern, Location location)
        {
            string cleanedValue = pattern.RemoveSpecialCharacters();
            return registers.Where(r => string.Equals(r.Name, cleanedValue, StringComparison.OrdinalIgnoreCase) && r.Controller.Location == location).OrderBy(o => o.ID).FirstOrDefault();
        }

        /// <summary>
        /// Tables are scoped through their controller's location, just as registers are.
        /// </summary>
        public static Table SearchTable(ParserType parser, IEnumerable<Table> tables, string pattern, Location location)
        {
            string cleanedValue = pattern.RemoveSpecialCharacters();
            return tables.Where(r => string.Equals(r.Name, cleanedValue, StringComparison.OrdinalIgnoreCase) && r.Controller.Location == location).OrderBy(o => o.ID).FirstOrDefault();
        }

        /// <summary>
        /// Same as SearchTable but for sensors; this overload takes no ParserType.
        /// </summary>
        public static Sensor SearchSensor(IEnumerable<Sensor> sensors, string pattern, Location location)
        {
            string cleanedValue = pattern.RemoveSpecialCharacters();
            return sensors.Where(r => string.Equals(r.Name, cleanedValue, StringComparison.OrdinalIgnoreCase) && r.Controller.Location == location).OrderBy(o => o.ID).FirstOrDefault();
        }

        /// <summary>
        /// Unlike SearchRegister with SearchBy.NUMBER, this takes no ordering step. It returns the
        /// first register in sequence order with that number at the location.
        /// </summary>
        public static Register SearchRegisterByNumber(ParserType parser, IEnumerable<Register> registers, int registerNumber, Location location)
        {
            return registers.FirstOrDefault(r => r.Number == registerNumber && r.Controller.Location == location);
        }

        public static RegisterModel SearchRegisterModel(ParserType parser, IEnumerable<RegisterModel> models, string pattern)
        {
            string cleanedValue = pattern.RemoveSpecialCharacters();
            return models.Where(m => string.Equals(m.Name, cleanedValue, StringComparison.OrdinalIgnoreCase)).OrderBy(o => o.ID).FirstOrDefault();
        }

        /// <summary>
        /// Cleaned, case-insensitive name match; the lowest ID wins.
        /// </summary>
        public static SensorModel SearchSensorModel(IEnumerable<SensorModel> models, string pattern)
        {
            string cleanedValue = pattern.RemoveSpecialCharacters();
            return models.Where(m => string.Equals(m.Name, cleanedValue, StringComparison.OrdinalIgnoreCase)).OrderBy(o => o.ID).FirstOrDefault();
        }

        public static Tax SearchTax(ParserType parser, IEnumerable<Tax> taxes, string pattern)
        {
            string cleanedValue = pattern.RemoveSpecialCharacters();
            return taxes.Where(t => string.Equals(t.Name, cleanedValue, StringComparison.OrdinalIgnoreCase)).OrderBy(o => o.ID).FirstOrDefault();
        }

        /// <summary>
        /// The uniqueKey is not cleaned, and no ordering is applied. The split must match all four
        /// of the key (ignoring case), the business day, the location and the register. Location
        /// and Register are compared with ==.
        /// </summary>
        public static TransactionSplit SearchTransactionSplit(IEnumerable<TransactionSplit> splits, long businessDayKey, Location location, Register register, string uniqueKey)
        {
            return splits.Where(s => string.Equals(s.UniqueKey, uniqueKey, StringComparison.OrdinalIgnoreCase) && s.BusinessDayKey == businessDayKey && s.Location == location && s.Register == register).FirstOrDefault();
        }
    }
}
