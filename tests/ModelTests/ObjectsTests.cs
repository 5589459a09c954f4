/*
 * Model tests that need no database: discount totals over nested items, building language
 * dictionaries from factory lists, and receipt text produced by the TR and US formatters. Each
 * test builds its own objects in memory.
 */
using System.Collections.Generic;
using System.Linq;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Dictionaries;
using PrisaZa.BriteFen.Objects.Discounts;
using PrisaZa.BriteFen.Objects.Products;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Formatters;
using Xunit;

namespace PrisaZa.ModelTests
{
    public class ObjectsTests
    {
        /// <summary>
        /// Discount adds up discounts at every nesting level: 0.5 on the transaction, plus 2 on the
        /// meal, plus 1.5 on the side inside the meal, gives 4.
        /// </summary>
        [Fact]
        public void TransactionDiscountCountsNestedProductDiscounts()
        {
            var transaction = new Transaction();
            var meal = new ProductItem();
            var side = new ProductItem();
            side.Discounts.Add(new DiscountItem { Amount = 1.5m });
            meal.Products.Add(side);
            meal.Discounts.Add(new DiscountItem { Amount = 2m });
            transaction.Products.Add(meal);
            transaction.Discounts.Add(new DiscountItem { Amount = 0.5m });

            Assert.True(transaction.IsDiscount);
            Assert.Equal(4m, transaction.Discount);
        }

        [Fact]
        public void DictionariesKeepTheirWordsAfterTheFactoryClearsItsList()
        {
            var storage = new LanguageDictionaryStorage();
            var factory = storage.LanguageDictionaryStorageFactory;
            factory.languages.Add(1, new Language { ID = 1, Code = "en-us" });
            factory.languages.Add(2, new Language { ID = 2, Code = "es-mx" });
            factory.saleTags.Add(7, new TagContent { ID = 7, Name = "TOTAL" });
            factory.saleTagTranslation.Add(1, new TagTranslation { ID = 1, ElementID = 7, LanguageID = 1, DisplayAs = "Total" });
            factory.saleTagTranslation.Add(2, new TagTranslation { ID = 2, ElementID = 7, LanguageID = 2, DisplayAs = "Importe" });

            // SetDictionaries builds the storage's dictionaries from the factory lists. The test
            // name says the factory then clears those lists, and the words must still be found
            // afterwards.
            factory.SetDictionaries();

            // The keys come back upper-cased and sorted. EN-GB is included although no Language
            // defines it, and the next line shows it returns the English word.
            Assert.Equal(new[] { "EN-GB", "EN-US", "ES-MX" }, storage.Dictionaries.Keys.ToArray());
            Assert.Equal("Total", storage.GetLanguageDictionary("EN-GB").GetWord("TOTAL"));
            // The lookup uses lower-case "es-mx" against the upper-case key, so the storage finds
            // dictionaries regardless of case.
            Assert.Equal("Importe", storage.GetLanguageDictionary("es-mx").GetWord("TOTAL"));
        }

        [Fact]
        public void ReceiptFormattersPrintTheUnitPriceAndOverlongCashInLines()
        {
            // The line totals of 5 and 7.5 differ from the unit price, and the expected text shows
            // that the formatter prints the 2.50 unit price, not either total.
            var from = new ProductItem(true) { CustomDisplayAs = "Fries", Price = 2.5m, Amount = 5m, Quantity = 2 };
            var to = new ProductItem(true) { CustomDisplayAs = "Fries", Price = 2.5m, Amount = 7.5m, Quantity = 3 };
            var change = string.Format(new TRFormatter(40), "{0}", new ProductPropertyChange { From = from, To = to });
            Assert.EndsWith("(2 > 3) x 2,50 ₺", change);
            var refund = new ProductItem(true) { CustomDisplayAs = "Fries", Price = -2.5m, Quantity = 1 };
            // A negative price on a deleted item prints as a positive amount in parentheses.
            Assert.EndsWith(" 1 x(2,50 ₺)", string.Format(new TRFormatter(40, true), "{0}", new ProductDeleted { Item = refund }));

            // The formatter width is 10, narrower than the text, so the line runs past it. The
            // name is upper-cased and the amount follows it with no space.
            var cashIn = string.Format(new USFormatter(10), "{0}", new CashInPrice("Drawer", 5m, "Cash in"));
            Assert.Equal("Cash in DRAWER$5.00", cashIn);
        }
    }
}
