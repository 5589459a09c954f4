/*
 * Fills a Transaction from one SICOM XML element, one aspect per public Set method, each reading
 * attributes of that element, of its Order child or of elements under Order. Registers, employees
 * and managers are looked up in the repository given to the constructor. Product subcategories,
 * products, discount categories and discounts are looked up in message.Repository and added to it
 * when missing, so a name seen again reuses the same catalogue entry. SetTransactionProducts
 * builds a tree of ProductItems (meal, its sub-products, their qualifiers) through the Create
 * methods, and CreateProductItem attaches item-level discounts through the discount Create
 * methods. Money attributes are read as whole cents and scaled by 0.01.
 */
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Discounts;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Products;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Sicom.Models;
using System;
using System.Linq;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Sicom.PreParsers.Helpers
{
    // <summary>
    // Public Class TransactionHelper
    // Performs all methods of the XML file that are at the transaction level
    // The results of each method are applied to the the received transaction
    // </summary>
    public class TransactionHelper
    {
        /// <summary>
        /// Source for register, employee and manager lookups; the product and discount catalogues
        /// come from message.Repository instead, so the two may be different objects.
        /// </summary>
        private readonly Repository repository;
        /// <summary>
        /// Shared logger, used only when the register attribute is missing or blank.
        /// </summary>
        private readonly ILogging logger = MainLogger.GetLogger;

        // <summary>
        // Public Constructor - TransactionHelper(Repository repository)
        // </summary>
        // <param name="repository"></param>
        public TransactionHelper(Repository repository)
        {
            // The repository is only read here; this class never adds registers, employees or
            // managers to it.
            this.repository = repository;
        }

        // <summary>
        // Public Method - SetTransactionRegister
        // Reads from the received XML to set the register information to a specific transaction
        // </summary>
        // <param name="transaction"></param>
        // <param name="message"></param>
        // <param name="xmlElement"></param>
        // <returns></returns>
        public bool SetTransactionRegister(Transaction transaction, SicomMessage message, XElement xmlElement)
        {
            // Stays false unless a non-blank terminal is found; both failure paths also mark the
            // message status before returning false.
            bool hasData = false;

            // The terminal is read from the element itself, not from its Order child like most
            // other fields.
            var terminalAttribute = xmlElement.Attribute("terminal");
            if (terminalAttribute != null)
            {
                var terminalValue = terminalAttribute.Value.Trim();
                if (!string.IsNullOrEmpty(terminalValue))
                {
                    // Convert.ToInt32 throws FormatException on a non-numeric terminal, so only a
                    // blank value is handled softly; for example " 7 " is trimmed and becomes 7.
                    var terminal = Convert.ToInt32(terminalValue);

                    // Matches by register number within the transaction's location, so Location
                    // must already be set before this method is called.
                    var register = SearchEngine.SearchRegister(ParserType.SICOM, repository.Registers.Values, terminal, SearchBy.NUMBER, transaction.Location);
                    if (register == null)
                    {
                        // An unknown terminal still yields a register, tied to the location's
                        // controller number 1; it is not added to the repository, so each message
                        // builds its own copy.
                        var controller = transaction.Location.GetController(1);

                        register = new Register
                        {
                            Number = terminal,
                            Controller = controller
                        };
                    }

                    transaction.Register = register;

                    hasData = true;
                }
                else
                {
                    // A blank terminal is treated the same as a missing one: the message is
                    // flagged PREPARSER_ERROR_NO_REGISTER and a warning is logged with its ID.
                    message.BaseMessage.Status = MessageStatus.PREPARSER_ERROR_NO_REGISTER;
                    logger.Warning(string.Format("Register attribute is empty (terminal) (MessageID={0}).", message.BaseMessage.ID));
                }
            }
            else
            {
                message.BaseMessage.Status = MessageStatus.PREPARSER_ERROR_NO_REGISTER;
                logger.Warning(string.Format("No register attribute (terminal) (MessageID={0}).", message.BaseMessage.ID));
            }

            return hasData;
        }

        // <summary>
        // Public Method - SetTransactionType
        // Reads from the received XML to set the type of transaction
        // </summary>
        // <param name="transaction"></param>
        // <param name="message"></param>
        // <param name="xmlElement"></param>
        // <returns></returns>
        public bool SetTransactionType(Transaction transaction, SicomMessage message, XElement xmlElement)
        {
            // The comparison is case-insensitive after ToUpperInvariant, so "yes", " Yes " and
            // "YES" all match; a missing Order or attribute gives null and falls through.
            var wasteAttribute = xmlElement.Element("Order")?.Attribute("waste")?.Value?.Trim().ToUpperInvariant();
            if (wasteAttribute != null)
            {
                // Waste is checked first, so an order flagged both waste="YES" and overring="YES"
                // becomes WASTE, not VOID.
                if (wasteAttribute == "YES")
                {
                    transaction.Type = TransactionType.WASTE;
                    return true;
                }
            }

            var overringAttribute = xmlElement.Element("Order")?.Attribute("overring")?.Value?.Trim().ToUpperInvariant();
            if (overringAttribute != null)
            {
                if (overringAttribute == "YES")
                {
                    transaction.Type = TransactionType.VOID;
                    return true;
                }
            }

            // Any other value, or no flags at all, makes the transaction a SALE; this method
            // returns true on every path.
            transaction.Type = TransactionType.SALE;
            return true;
        }

        // <summary>
        // Public Method - SetTransactionDate
        // Reads from the received XML to set the Date of transaction
        // </summary>
        // <param name="transaction"></param>
        // <param name="message"></param>
        // <param name="xmlElement"></param>
        // <returns></returns>
        public bool SetTransactionDate(Transaction transaction, SicomMessage message, XElement xmlElement)
        {
            bool hasData = false;

            // order_time is taken as seconds since 1970-01-01; a missing Order element or
            // attribute leaves both dates untouched and returns false.
            var dateAttribute = xmlElement.Element("Order")?.Attribute("order_time");
            if (dateAttribute != null)
            {
                var date = dateAttribute.Value;
                if (!string.IsNullOrEmpty(date))
                {
                    // The value is not trimmed and Convert.ToInt64 throws on non-numeric text. No
                    // time zone is applied, so the result has Unspecified kind; for example 86400
                    // gives 1970-01-02 00:00:00.
                    var dateTime = new DateTime(1970, 1, 1).AddSeconds(Convert.ToInt64(date));

                    // BusinessDate keeps only the calendar day of the same instant, so 90061
                    // seconds gives TransactionDate 1970-01-02 01:01:01 and BusinessDate
                    // 1970-01-02.
                    transaction.BusinessDate = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day);
                    transaction.TransactionDate = dateTime;

                    hasData = true;
                }
            }

            return hasData;
        }

        // <summary>
        // Public Method - SetTransactionNumber
        // Reads from the received XML to set the number for the transaction
        // </summary>
        // <param name="transaction"></param>
        // <param name="message"></param>
        // <param name="xmlElement"></param>
        // <returns></returns>
        public bool SetTransactionNumber(Transaction transaction, SicomMessage message, XElement xmlElement)
        {
            bool hasData = false;

            var numberAttribute = xmlElement.Element("Order")?.Attribute("number");
            if (numberAttribute != null)
            {
                // The raw number is trimmed and upper-cased before both storing and parsing.
                var number = numberAttribute.Value.Trim().ToUpperInvariant();
                if (!string.IsNullOrEmpty(number))
                {
                    transaction.NumberRaw = number;
                    // NumberRaw is always kept, but ID is only overwritten when the text is a
                    // valid long; "A12" sets NumberRaw to "A12" and leaves ID as it was, yet still
                    // returns true.
                    if (long.TryParse(number, out var outValue))
                    {
                        transaction.ID = outValue;
                    }

                    hasData = true;
                }
            }

            return hasData;
        }

        // <summary>
        // Public Method - SetTransactionStatus
        // Reads from the received XML to set the status of the transaction
        // </summary>
        // <param name="transaction"></param>
        // <param name="message"></param>
        // <param name="xmlElement"></param>
        // <returns></returns>
        public bool SetTransactionStatus(Transaction transaction, SicomMessage message, XElement xmlElement)
        {
            bool hasData = false;

            var stateAttribute = xmlElement.Element("Order")?.Attribute("state");
            if (stateAttribute != null)
            {
                var state = stateAttribute.Value.Trim().ToUpperInvariant();
                if (!string.IsNullOrEmpty(state))
                {
                    // Enum.Parse ignores case here; a name that is not a TransactionStatus member
                    // throws ArgumentException, while a purely numeric string is accepted as the
                    // underlying value.
                    transaction.Status = (TransactionStatus)Enum.Parse(typeof(TransactionStatus), state, true);

                    hasData = true;
                }
            }

            return hasData;
        }

        // <summary>
        // Public Method - SetTransactionEmployee
        // Reads from the received XML to set the employee making the actions receipt
        // </summary>
        // <param name="transaction"></param>
        // <param name="message"></param>
        // <param name="xmlElement"></param>
        // <returns></returns>
        public bool SetTransactionEmployee(Transaction transaction, SicomMessage message, XElement xmlElement)
        {
            bool hasData = false;

            // Like the register, the badge is read from the element itself rather than from Order.
            var employeeAttribute = xmlElement.Attribute("employee_badge");
            if (employeeAttribute != null)
            {
                var employee = employeeAttribute.Value.Trim().ToUpperInvariant();
                if (!string.IsNullOrEmpty(employee))
                {
                    // Badges are compared after trimming and upper-casing; an unmatched badge
                    // produces a new Employee holding only the number, not added to the
                    // repository.
                    var employee1 = SearchEngine.SearchEmployee(ParserType.SICOM, repository.Employees.Values, employee, transaction.Location);
                    if (employee1 == null)
                    {
                        employee1 = new Employee
                        {
                            Number = employee
                        };
                    }

                    transaction.Employee = employee1;

                    hasData = true;
                }
            }

            return hasData;
        }

        // <summary>
        // Public Method - SetTransactionManager
        // Reads from the received XML to set the manager authorizing the actions
        // </summary>
        // <param name="transaction"></param>
        // <param name="message"></param>
        // <param name="xmlElement"></param>
        // <returns></returns>
        public bool SetTransactionManager(Transaction transaction, SicomMessage message, XElement xmlElement)
        {
            bool hasData = false;

            // manager_uid lives on the Order child; a missing or blank value leaves Manager
            // unchanged and returns false.
            var managerAttribute = xmlElement.Element("Order")?.Attribute("manager_uid");
            if (managerAttribute != null)
            {
                var manager = managerAttribute.Value.Trim().ToUpperInvariant();
                if (!string.IsNullOrEmpty(manager))
                {
                    // Same lookup-or-create rule as employees: an unmatched manager becomes a new
                    // Manager with only Number set and is not stored.
                    var manager1 = SearchEngine.SearchManager(ParserType.SICOM, repository.Managers.Values, manager, transaction.Location);
                    if (manager1 == null)
                    {
                        manager1 = new Manager
                        {
                            Number = manager
                        };
                    }

                    transaction.Manager = manager1;

                    hasData = true;
                }
            }


            return hasData;
        }

        // <summary>
        // Public Method - SetTransactionProducts
        // Reads all products from the XML received - This includes all add-on products as well
        // </summary>
        // <param name="transaction"></param>
        // <param name="message"></param>
        // <param name="xmlElement"></param>
        public void SetTransactionProducts(Transaction transaction, SicomMessage message, XElement xmlElement)
        {
            // Meals are the ValueMeal children of every MainOrder/ProductDetail, flattened across
            // all MainOrder elements in document order.
            var mainOrderMealsElements = xmlElement.Element("Order")?.Elements("MainOrder")?
                .SelectMany(i => i.Element("ProductDetail").Elements("ValueMeal"));

            if (mainOrderMealsElements != null)
            {
                // Order numbers continue after any products already on the transaction; with 2
                // existing products the first meal gets Order 3.
                int nMealGroupOrder = transaction.Products.Count;

                foreach (var productElement in mainOrderMealsElements)
                {
                    // Each meal element goes through subcategory, then product, then item
                    // creation; a meal without a plu yields a null product and is skipped along
                    // with all its children.
                    var productSubcategory = CreateProductSubcategory(transaction, message, productElement);
                    var product = CreateProduct(transaction, message, productElement, productSubcategory, isMealSet: true, isQualifier: false);
                    if (product != null)
                    {
                        // The meal item has no parent; its sub-products are numbered from 1 within
                        // the meal.
                        var mealProductItem = CreateProductItem(transaction, message, productElement, product, null, ++nMealGroupOrder);

                        var subProductsElements = productElement.Elements("Product");
                        if (subProductsElements.Any())
                        {
                            int nSubItemsOrder = 0;

                            foreach (var subProductElement in subProductsElements)
                            {
                                // Sub-products are created as neither meal sets nor qualifiers,
                                // and their items point to the meal item as parent.
                                var subProductSubcategory = CreateProductSubcategory(transaction, message, subProductElement);
                                var subProduct = CreateProduct(transaction, message, subProductElement, subProductSubcategory, false, false);
                                if (subProduct != null)
                                {
                                    var subProductItem = CreateProductItem(transaction, message, subProductElement, subProduct, mealProductItem, ++nSubItemsOrder);

                                    var qualifiersElements = subProductElement.Elements("Qualifier");
                                    if (qualifiersElements.Any())
                                    {
                                        // Qualifier Order restarts at 1 for every sub-product.
                                        int nQualifierOrder = 0;

                                        foreach (var qualifierElement in qualifiersElements)
                                        {
                                            var qualifierSubcategory = CreateProductSubcategory(transaction, message, qualifierElement);
                                            var qualifier = CreateProduct(transaction, message, qualifierElement, qualifierSubcategory, false, isQualifier: true);
                                            if (qualifier != null)
                                            {
                                                var qualifierProductItem = CreateProductItem(transaction, message, qualifierElement, qualifier, subProductItem, ++nQualifierOrder);

                                                // GroupOrder counts earlier qualifiers with the same
                                                // PLU and subcategory name under this sub-product,
                                                // plus one; two identical qualifiers get 1 and 2. It
                                                // must be computed before the Add below, otherwise
                                                // the item would count itself.
                                                qualifierProductItem.GroupOrder = subProductItem.Products.Count(i => i.Product.IsQualifier && i.Product.PLU == qualifierProductItem.Product.PLU && i.Product.SubCategory?.Name == qualifierProductItem.Product.SubCategory?.Name) + 1;

                                                subProductItem.Products.Add(qualifierProductItem);
                                            }
                                        }
                                    }

                                    // Counts siblings already in the meal with the same PLU and
                                    // subcategory name, so a meal holding two identical drinks
                                    // numbers them 1 and 2.
                                    subProductItem.GroupOrder = mealProductItem.Products.Count(i => i.Product.PLU == subProductItem.Product.PLU && i.Product.SubCategory?.Name == subProductItem.Product.SubCategory?.Name) + 1;

                                    mealProductItem.Products.Add(subProductItem);
                                }
                            }
                        }

                        // Counts only meal-set items already on the transaction, so the second
                        // meal with PLU "100" and the same subcategory gets GroupOrder 2 while
                        // singles with that PLU do not affect it.
                        mealProductItem.GroupOrder = transaction.Products.Count(i =>  i.Product.IsMealSet && i.Product.PLU == mealProductItem.Product.PLU && i.Product.SubCategory?.Name == mealProductItem.Product.SubCategory?.Name) + 1;

                        transaction.Products.Add(mealProductItem);
                    }
                }
            }

            // Singles are the Product children directly under ProductDetail, so products nested
            // inside a ValueMeal are not picked up twice.
            var mainOrderSinglesElements = xmlElement.Element("Order")?.Elements("MainOrder")?
                .SelectMany(i => i.Element("ProductDetail").Elements("Product"));

            if (mainOrderSinglesElements != null)
            {
                // Taken after all meals were added, so with 3 meals the first single gets Order 4.
                int nSinglesOrder = transaction.Products.Count;

                foreach (var productElement in mainOrderSinglesElements)
                {
                    var productSubcategory = CreateProductSubcategory(transaction, message, productElement);
                    var product = CreateProduct(transaction, message, productElement, productSubcategory, isMealSet: false, isQualifier: false);
                    if (product != null)
                    {
                        // A single item has no parent; its qualifiers are attached under it the
                        // same way as qualifiers under a meal's sub-product.
                        var singleProductItem = CreateProductItem(transaction, message, productElement, product, null, ++nSinglesOrder);

                        var qualifiersElements = productElement.Elements("Qualifier");
                        if (qualifiersElements.Any())
                        {
                            int nQualifierOrder = 0;

                            foreach (var qualifierElement in qualifiersElements)
                            {
                                var qualifierSubcategory = CreateProductSubcategory(transaction, message, qualifierElement);
                                var qualifier = CreateProduct(transaction, message, qualifierElement, qualifierSubcategory, false, isQualifier: true);
                                if (qualifier != null)
                                {
                                    var qualifierProductItem = CreateProductItem(transaction, message, qualifierElement, qualifier, singleProductItem, ++nQualifierOrder);

                                    // Same counting rule as for sub-product qualifiers: identical
                                    // qualifiers on one single are numbered 1, 2, 3 in the order
                                    // they appear.
                                    qualifierProductItem.GroupOrder = singleProductItem.Products.Count(i => i.Product.IsQualifier && i.Product.PLU == qualifierProductItem.Product.PLU && i.Product.SubCategory?.Name == qualifierProductItem.Product.SubCategory?.Name) + 1;

                                    singleProductItem.Products.Add(qualifierProductItem);
                                }
                            }
                        }

                        // Excludes meal sets, so singles and meals keep separate GroupOrder
                        // sequences even when PLU and subcategory match.
                        singleProductItem.GroupOrder = transaction.Products.Count(i => !i.Product.IsMealSet && i.Product.PLU == singleProductItem.Product.PLU && i.Product.SubCategory?.Name == singleProductItem.Product.SubCategory?.Name) + 1;

                        transaction.Products.Add(singleProductItem);
                    }
                }
            }
        }

        // <summary>
        // Public Method - SetTransactionDiscounts
        // Reads all discounts received from the XML - All discounts at the transaction level and apply properly
        // </summary>
        // <param name="transaction"></param>
        // <param name="message"></param>
        // <param name="xmlElement"></param>
        public void SetTransactionDiscounts(Transaction transaction, SicomMessage message, XElement xmlElement)
        {
            // Only OrderDiscount elements under Order/OrderDiscounts are read; item-level Discount
            // elements are handled in CreateProductItem.
            var discounts = xmlElement.Element("Order")?.Element("OrderDiscounts");
            if (discounts != null)
            {
                var discountsElements = discounts.Elements("OrderDiscount");
                if (discountsElements.Any())
                {
                    // Transaction-level discounts are numbered 1, 2, 3 in document order and carry
                    // no parent item.
                    int nDiscountGroupOrder = 0;

                    foreach (var discountElement in discountsElements)
                    {
                        // Category, then discount, then item: CreateDiscount needs the category
                        // found or created here to match an existing discount.
                        var discountCategory = CreateDiscountCategory(transaction, message, discountElement);
                        var discount = CreateDiscount(transaction, message, discountElement, discountCategory);
                        var discountItem = CreateDiscountItem(transaction, message, discountElement, discount, null, ++nDiscountGroupOrder);
                        transaction.Discounts.Add(discountItem);
                    }
                }
            }
        }

        // <summary>
        // Public Method - SetTransactionNet
        // Reads from the received XML to set the net total for the transaction
        // </summary>
        // <param name="transaction"></param>
        // <param name="message"></param>
        // <param name="xmlElement"></param>
        public void SetTransactionNet(Transaction transaction, SicomMessage message, XElement xmlElement)
        {
            // Subtotal is in cents, so value="1250" becomes a Net of 12.50; a missing Order,
            // Subtotal or attribute, or a blank value, sets Net to 0.
            var subtotalAttribute = xmlElement.Element("Order")?.Element("Subtotal")?.Attribute("value");
            if (subtotalAttribute != null)
            {
                var subtotal = subtotalAttribute.Value.Trim();
                if (!string.IsNullOrEmpty(subtotal))
                {
                    // Convert.ToDecimal uses the current culture and throws on non-numeric text.
                    transaction.Net = Convert.ToDecimal(subtotal) * 0.01M;
                }
                else
                {
                    transaction.Net = 0M;
                }
            }
            else
            {
                transaction.Net = 0M;
            }
        }

        // <summary>
        // Public Method - SetTransactionGross
        // Reads from the received XML to set the gross total for the transaction
        // </summary>
        // <param name="transaction"></param>
        // <param name="message"></param>
        // <param name="xmlElement"></param>
        public void SetTransactionGross(Transaction transaction, SicomMessage message, XElement xmlElement)
        {
            // Same rule as the net total, taken from Order/Total: "1375" gives a Gross of 13.75,
            // and missing or blank gives 0.
            var totalAttribute = xmlElement.Element("Order")?.Element("Total")?.Attribute("value");
            if (totalAttribute != null)
            {
                var total = totalAttribute.Value.Trim();
                if (!string.IsNullOrEmpty(total))
                {
                    transaction.Gross = Convert.ToDecimal(total) * 0.01M;
                }
                else
                {
                    transaction.Gross = 0M;
                }
            }
            else
            {
                transaction.Gross = 0M;
            }
        }

        // <summary>
        // Public Method - SetTransactionReason
        // Reads from the received XML to set the reason for doing a waste/overring
        // </summary>
        // <param name="transaction"></param>
        // <param name="message"></param>
        // <param name="xmlElement"></param>
        public void SetTransactionReason(Transaction transaction, SicomMessage message, XElement xmlElement)
        {
            // The reason is stored untrimmed, and a missing or empty value leaves any existing
            // Reason in place.
            var reasonAttribute = xmlElement.Element("Order")?.Attribute("reason")?.Value;
            if (!string.IsNullOrEmpty(reasonAttribute))
            {
                transaction.Reason = reasonAttribute;
            }
        }

        // <summary>
        // Public Method - CreateProductSubcategory
        // With the given data, check the repository and create a ProductSubCategory if it doesn't already exists
        // </summary>
        // <param name="transaction"></param>
        // <param name="message"></param>
        // <param name="xmlElement"></param>
        // <returns></returns>
        public ProductSubCategory CreateProductSubcategory(Transaction transaction, SicomMessage message, XElement xmlElement)
        {
            // Null is returned when the element has no category or a blank one, and callers pass
            // that null on to CreateProduct.
            ProductSubCategory productSubCategory = null;

            var categoryAttribute = xmlElement.Attribute("category");
            if (categoryAttribute != null)
            {
                var categoryName = categoryAttribute.Value.Trim();
                if (!string.IsNullOrEmpty(categoryName))
                {
                    // Subcategory names match case-insensitively, so "Drinks" and "DRINKS" share
                    // one entry.
                    productSubCategory = message.Repository.ProductSubcategories.Values.FirstOrDefault(s => string.Compare(s.Name, categoryName, true) == 0);
                    if (productSubCategory == null)
                    {
                        // New ids are the current count plus one, which relies on the existing
                        // keys being 1 to Count; with 4 subcategories stored the next gets id 4 +
                        // 1 = 5.
                        var id = message.Repository.ProductSubcategories.Count + 1;

                        productSubCategory = new ProductSubCategory
                        {
                            ID = id,
                            Name = categoryName,
                        };

                        message.Repository.ProductSubcategories.Add(id, productSubCategory);
                    }
                }
            }

            return productSubCategory;
        }

        // <summary>
        // Public Method - CreateProduct
        // With the given data, check the repository and create a product if it doesn't already exists
        // </summary>
        // <param name="transaction"></param>
        // <param name="message"></param>
        // <param name="xmlElement"></param>
        // <param name="subcategory"></param>
        // <param name="isMealSet"></param>
        // <param name="isQualifier"></param>
        // <returns></returns>
        public Product CreateProduct(Transaction transaction, SicomMessage message, XElement xmlElement, ProductSubCategory subcategory, 
            bool isMealSet, bool isQualifier)
        {
            // A product needs a non-blank plu; without one null is returned and callers drop the
            // element and its children.
            Product product = null;

            var productAttribute = xmlElement.Attribute("plu");
            if (productAttribute != null)
            {
                var plu = productAttribute.Value.Trim();
                if (!string.IsNullOrEmpty(plu))
                {
                    // Products are keyed by PLU plus subcategory name. The name comparison is
                    // case-sensitive, unlike the subcategory lookup. A null subcategory, meaning
                    // the element has no category, matches a product with no subcategory.
                    product = message.Repository.Products.Values.FirstOrDefault(p => p.PLU == plu && string.Compare(p.SubCategory?.Name, subcategory?.Name)==0);

                    // name and long_name are only read when creating, so an existing product keeps
                    // the names it was first created with, and a missing attribute leaves the
                    // field null.
                    if (product == null)
                    {
                        var name = xmlElement.Attribute("name")?.Value.Trim();
                        var displayAs = xmlElement.Attribute("long_name")?.Value.Trim();

                        product = new Product
                        {
                            ID = (message.Repository.Products.Count + 1),
                            Name = name,
                            DisplayAs = displayAs,
                            PLU = plu,
                            SubCategory = subcategory,
                            IsMealSet = isMealSet,
                            IsQualifier = isQualifier
                        };

                        // IsMealSet and IsQualifier are fixed at creation; a later lookup returns
                        // the stored product regardless of the flags the caller passed.
                        message.Repository.Products.Add(product.ID, product);
                    }
                }
            }


            return product;
        }

        // <summary>
        // Public Method - CreateProductItem
        // This creates a Product Item - 
        // Since the repository only holds the list of all Products available, the Product Item is used to actually hold the item sold in the transaction
        // </summary>
        // <param name="transaction"></param>
        // <param name="message"></param>
        // <param name="xmlElement"></param>
        // <param name="product"></param>
        // <param name="parent"></param>
        // <param name="order"></param>
        // <returns></returns>
        public ProductItem CreateProductItem(Transaction transaction, SicomMessage message, XElement xmlElement, Product product, ProductItem parent, int order)
        {
            // Price and Quantity start at 0 and stay so when the attribute is missing or does not
            // parse.
            var item = new ProductItem
            {
                Transaction = transaction,
                Order = order,
                Product = product,
                Price = 0M,
                Quantity = 0M,
                Parent = parent
            };

            // Discount children of the product element become discount items owned by this item,
            // numbered from 1 per item.
            var discountsElements = xmlElement.Elements("Discount");
            if (discountsElements.Any())
            {
                int nDiscountGroupOrder = 0;

                foreach (var discountElement in discountsElements)
                {
                    var discountCategory = CreateDiscountCategory(transaction, message, discountElement);
                    var discount = CreateDiscount(transaction, message, discountElement, discountCategory);
                    // A Discount element without a non-blank name gives a null discount and is
                    // skipped here.
                    if (discount != null)
                    {
                        var discountItem = CreateDiscountItem(transaction, message, discountElement, discount, item, ++nDiscountGroupOrder);
                        item.Discounts.Add(discountItem);
                    }
                }
            }

            var priceAttribute = xmlElement.Attribute("price");
            if (priceAttribute != null)
            {
                // Price is in cents and parsed with the current culture: "499" gives 4.99; the
                // value is not multiplied by quantity.
                if (decimal.TryParse(priceAttribute.Value, out var outValue))
                {
                    item.Price = outValue * 0.01M;
                }
            }

            var quantityAttribute = xmlElement.Attribute("qty");
            if (quantityAttribute != null)
            {
                if (decimal.TryParse(quantityAttribute.Value, out var outValue))
                {
                    // Quantity is taken as-is, with no cents scaling, so qty="2" gives 2.
                    item.Quantity = outValue;
                }
            }

            return item;
        }

        // <summary>
        // Public Method - CreateDiscountCategory
        // With the given data, check the repository and create a discount category if it doesn't already exists
        // </summary>
        // <param name="transaction"></param>
        // <param name="message"></param>
        // <param name="xmlElement"></param>
        // <returns></returns>
        public DiscountCategory CreateDiscountCategory(Transaction transaction, SicomMessage message, XElement xmlElement)
        {
            // Works like CreateProductSubcategory but on the discount category catalogue: null for
            // a missing or blank category, case-insensitive name match, and new id Count + 1.
            DiscountCategory discountCategory = null;

            var categoryAttribute = xmlElement.Attribute("category");
            if (categoryAttribute != null)
            {
                var categoryName = categoryAttribute.Value.Trim();
                if (!string.IsNullOrEmpty(categoryName))
                {
                    discountCategory = message.Repository.DiscountCategories.Values.FirstOrDefault(c => string.Compare(c.Name, categoryName, true) == 0);

                    if (discountCategory == null)
                    {
                        var id = message.Repository.DiscountCategories.Count + 1;

                        discountCategory = new DiscountCategory
                        {
                            ID = id,
                            Name = categoryName,
                        };

                        message.Repository.DiscountCategories.Add(id, discountCategory);
                    }
                }
            }

            return discountCategory;
        }

        // <summary>
        // Public Method - CreateDiscount
        // With the given data, check the repository and create a discount if it doesn't already exists
        // </summary>
        // <param name="transaction"></param>
        // <param name="message"></param>
        // <param name="xmlElement"></param>
        // <param name="dc"></param>
        // <returns></returns>
        public Discount CreateDiscount(Transaction transaction, SicomMessage message, XElement xmlElement, DiscountCategory dc)
        {
            Discount discount = null;

            // A discount is identified by its name together with its category name, both compared
            // case-insensitively.
            var discountAttribute = xmlElement.Attribute("name");
            if (discountAttribute != null)
            {
                var discountName = discountAttribute.Value.Trim();
                if (!string.IsNullOrEmpty(discountName))
                {
                    // The lookup reads the Name of the passed category and of each stored
                    // discount's category, so it expects both to be present.
                    discount = message.Repository.Discounts.Values.FirstOrDefault(d => string.Compare(d.Name, discountName, true) == 0 && string.Compare(d.Category.Name, dc.Name, true) == 0);
                    if (discount == null)
                    {
                        var id = message.Repository.Discounts.Count + 1;
                        // long_name is only read when a new discount is created; an existing one
                        // keeps its first display text.
                        var displayAs = xmlElement.Attribute("long_name")?.Value.Trim();

                        discount = new Discount
                        {
                            ID = id,
                            Name = discountName,
                            DisplayAs = displayAs,
                            Category = dc
                        };

                        message.Repository.Discounts.Add(id, discount);
                    }
                }
            }

            return discount;
        }

        // <summary>
        // Public Method - CreateDiscountItem
        // This creates a Discount Item - 
        // Since the repository only holds the list of all Discounts available, the Discount Item is used to actually hold the item that was discounted in the transaction
        // </summary>
        // <param name="transaction"></param>
        // <param name="message"></param>
        // <param name="xmlElement"></param>
        // <param name="d"></param>
        // <param name="parent"></param>
        // <param name="order"></param>
        // <returns></returns>
        public DiscountItem CreateDiscountItem(Transaction transaction, SicomMessage message, XElement xmlElement, Discount d, ProductItem parent, int order)
        {
            // Parent is the owning product item for item-level discounts and null for
            // transaction-level ones; Amount and Quantity stay 0 unless parsed below.
            var discountItem = new DiscountItem
            {
                Transaction = transaction,
                Order = order,
                Discount = d,
                Parent = parent,
                Amount = 0M,
                Quantity = 0M,
            };

            var amountAttribute = xmlElement.Attribute("extended_price");
            if (amountAttribute != null)
            {
                // extended_price is in cents: "150" gives an Amount of 1.50, and an unparsable
                // value leaves 0.
                if (decimal.TryParse(amountAttribute.Value, out var outValue))
                {
                    discountItem.Amount = outValue * 0.01M;
                }
            }

            var quantityAttribute = xmlElement.Attribute("qty");
            if (quantityAttribute != null)
            {
                // The discount quantity is stored unscaled, like product quantity.
                if (decimal.TryParse(quantityAttribute.Value, out var outValue))
                {
                    discountItem.Quantity = outValue;
                }
            }

            return discountItem;
        }
    }
}
