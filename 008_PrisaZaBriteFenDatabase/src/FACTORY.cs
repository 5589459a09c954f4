/*
 * Turns single database rows (IDataRecord) into the program's domain objects, and writes
 * database-assigned keys back onto objects that already exist in memory. The Create overloads pick
 * a branch by comparing the requested generic type and read the named columns through the As*
 * record helpers. Overloads with more type parameters also take ConcurrentSortedList lookups keyed
 * by ID, so the referenced objects are wired in as real instances. For that reason, parent lists
 * such as brands, categories, locations and models must be loaded before their children. The
 * Update methods find the matching in-memory object by its natural key and copy IDs, GUIDs or
 * flags from the row onto it; most branches throw ArgumentException when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Actions;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.EmployeeEvents;
using PrisaZa.BriteFen.Objects.Payments;
using PrisaZa.BriteFen.Objects.Taxes;
using PrisaZa.BriteFen.Objects.Communication;
using PrisaZa.BriteFen.Objects.Discounts;
using PrisaZa.BriteFen.Objects.Dictionaries;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Products;
using PrisaZa.BriteFen.Objects.Reports;
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.BriteFen.Database
{
    /// <summary>
    /// Stateless dispatcher: every method works only on the record and the collections passed in,
    /// and each supported type is one branch of an if/else chain on typeof(T1).
    /// </summary>
    internal static class FACTORY
    {
        /// <summary>
        /// Builds a T1 that needs no other loaded objects, using columns of the current row only.
        /// An unsupported T1 throws NotSupportedException.
        /// </summary>
        internal static T1 Create<T1>(IDataRecord r)
        {
            // Kept in a variable rather than used inline because the TransactionAction branch
            // replaces it with the concrete runtime type before the final conversion.
            var type = typeof(T1);
            object obj = null;
            if (type == typeof(Message))
            {
                var id = r.AsInt64("ID");
                // A zero ID leaves obj null, so no Message is built from that row. The Status of a
                // built message always starts as PROCESSING whatever the row holds.
                if (id != 0)
                    obj = new Message
                    {
                        ID = id,
                        MessageType = (MessageType)r.AsInt32("MessageType"),
                        LocationID = r.AsInt64("LocationID"),
                        DeviceID = r.AsInt64("DeviceID"),
                        ControllerID = r.AsInt64("ControllerID"),
                        Number = r.AsString("Number"),
                        Body = r.AsString("Body"),
                        UtcTime = r.AsDateTime("UTCTime"),
                        IsNew = r.AsBoolean("IsNew"),
                        Status = MessageStatus.PROCESSING
                    };
            }
            else if (type == typeof(Brand))
            {
                obj = new Brand
                {
                    ID = r.AsInt64("ID"),
                    Name = r.AsString("Name")
                };
            }
            else if (type == typeof(DiscountCategory))
            {
                // The ID comes from the CategoryID column, not ID, so the query feeding this
                // branch must expose that column name.
                obj = new DiscountCategory
                {
                    ID = r.AsInt64("CategoryID"),
                    Name = r.AsString("Name")
                };
            }
            else if (type == typeof(PaymentCategory))
            {
                obj = new PaymentCategory
                {
                    ID = r.AsInt64("ID"),
                    Name = r.AsString("Name"),
                    DisplayAs = r.AsString("DisplayAs"),
                    IsCash = r.AsBoolean("IsCash"),
                    IsCreditCard = r.AsBoolean("IsCreditCard")
                };
            }
            else if (type == typeof(Tax))
            {
                obj = new Tax
                {
                    ID = r.AsInt64("ID"),
                    Name = r.AsString("Name"),
                    DisplayAs = r.AsString("DisplayAs")
                };
            }
            else if (type == typeof(ReportType))
            {
                obj = new ReportType
                {
                    ID = r.AsInt64("ID"),
                    RegisterModelID = r.AsInt64("RegisterModelID"),
                    Name = r.AsString("Name"),
                    DisplayAs = r.AsString("DisplayAs")
                };
            }
            else if (type == typeof(RegisterModel))
            {
                obj = new RegisterModel
                {
                    ID = r.AsInt64("ID"),
                    Name = r.AsString("Name")
                };
            }
            else if (type == typeof(ControllerModel))
            {
                obj = new ControllerModel
                {
                    ID = r.AsInt64("ID"),
                    Name = r.AsString("Name")
                };
            }
            else if (type == typeof(LocationProduct))
            {
                obj = new LocationProduct
                {
                    LocationID = r.AsInt64("LocationID"),
                    ProductID = r.AsInt64("ProductID")
                };
            }
            else if (type == typeof(LocationDiscount))
            {
                obj = new LocationDiscount
                {
                    LocationID = r.AsInt64("LocationID"),
                    DiscountID = r.AsInt64("DiscountID")
                };
            }
            else if (type == typeof(LocationPayment))
            {
                obj = new LocationPayment
                {
                    LocationID = r.AsInt64("LocationID"),
                    PaymentID = r.AsInt64("PaymentID")
                };
            }
            else if (type == typeof(TransactionAction))
            {
                // Action rows share one shape (ID, Name, DisplayAs); the Name text chooses which
                // concrete action subclass is built.
                var id = r.AsInt64("ActionID");
                var name = r.AsString("Name");
                var displayas = r.AsString("DisplayAs");
                // Matching is by exact, case-sensitive string, so a name that differs only in case
                // falls to the default branch. "SUBTOTALCTION" must match the stored name as it is
                // spelled here.
                switch (name)
                {
                    case "TOTAL":
                        obj = new TransactionTotalAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "TAX":
                        obj = new TransactionTaxAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "REOPEN_CHECK":
                        obj = new TransactionReOpenedAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "NO_SALE":
                        obj = new TransactionNoSaleAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "DELETE_PROMO":
                        obj = new TransactionDiscountRemovedAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "ADJUST_PAYMENT":
                        obj = new TransactionAdjustPaymentAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "DELETE_PAYMENT":
                        obj = new TransactionDeletePaymentAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "CHANGE_DUE":
                        obj = new TransactionChangeDueAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "NEW":
                        obj = new TransactionNewAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "EMPLOYEEACTION":
                        obj = new TransactionEmployeeAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "REGISTERACTION":
                        obj = new TransactionRegisterAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "MANAGERACTION":
                        obj = new TransactionManagerAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "INPROGRESS":
                        obj = new TransactionInProgressAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "MEALADDED":
                        obj = new TransactionMealAddedAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "MEALREMOVED":
                        obj = new TransactionMealRemovedAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "MEALINGREDIENTADDED":
                        obj = new TransactionMealIngredientAddedAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "MEALINGREDIENTREMOVED":
                        obj = new TransactionMealIngredientRemovedAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "MODIFIERADDED":
                        obj = new TransactionQualifierAddedAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "MODIFIERREMOVED":
                        obj = new TransactionQualifierRemovedAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "PRODUCTADDED":
                        obj = new TransactionProductAddedAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "PRODUCTREMOVED":
                        obj = new TransactionProductRemovedAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "PAID":
                        obj = new TransactionPaidAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "RECALL":
                        obj = new TransactionRecallAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "SERVED":
                        obj = new TransactionServedAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "STORED":
                        obj = new TransactionStoredAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "REASON":
                        obj = new TransactionReasonAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "SUBTOTALCTION":
                        obj = new TransactionSubTotalAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "VOIDED":
                        obj = new TransactionVoidedAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "WASTED":
                        obj = new TransactionWastedAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "DISCOUNTADDED":
                        obj = new TransactionDiscountAddedAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "PRODUCTDISCOUNTADDED":
                        obj = new TransactionProductDiscountAddedAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "TYPE":
                        obj = new TransactionTypeAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "PRODUCTOVERRIDDEN":
                        obj = new TransactionProductOverriddenAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "SUSPEND":
                        obj = new TransactionSuspendAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "RESUME":
                        obj = new TransactionResumeAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "BEGIN":
                        obj = new TransactionBeginAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    case "END":
                        obj = new TransactionEndAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                    // Any name not listed still yields an object, a TransactionUndefinedAction, so
                    // this branch never leaves obj null or throws for an unknown action name.
                    default:
                        obj = new TransactionUndefinedAction {ID = id, Name = name, DisplayAs = displayas};
                        break;
                }
                // Switching to the created subclass makes the final Convert.ChangeType target the
                // object's exact runtime type rather than the TransactionAction base type. The
                // cast to T1 then still succeeds because the subclass derives from the requested
                // type.
                type = obj.GetType();
            }
            else if (type == typeof(TagTranslation))
            {
                // Composite key built from two columns. For example, ElementID 42 and LanguageID 3
                // give 42 * 10 + 3 = 423.
                var id = r.AsInt64("ElementID") * 10 + r.AsInt64("LanguageID");
                obj = new TagTranslation
                {
                    ID = id,
                    ElementID = r.AsInt64("ElementID"),
                    LanguageID = r.AsInt64("LanguageID"),
                    Name = r.AsString("Value")
                };
            }
            else if (type == typeof(TagContent))
            {
                obj = new TagContent
                {
                    ID = r.AsInt64("ID"),
                    Name = r.AsString("Name"),
                    DisplayAs = r.AsString("Value")
                };
            }
            else if (type == typeof(Language))
            {
                obj = new Language
                {
                    ID = r.AsInt64("ID"),
                    Name = r.AsString("Name"),
                    DisplayAs = r.AsString("DisplayAs"),
                    Code = r.AsString("Code"),
                    CultureCode = r.AsInt32("CultureCode")
                };
            }
            else if (type == typeof(ServiceDetails))
            {
                // The ID is not read as a number; it is the hash code of the text in the ID
                // column.
                obj = new ServiceDetails
                {
                    ID = r.AsString("ID").GetHashCode(),
                    ServiceVersionID = r.AsInt64("ServiceVersionID"),
                    LocationID = r.AsInt64("LocationID"),
                    ControllerID = r.AsInt64("ControllerID"),
                    ModelID = r.AsInt64("ModelID")
                };
            }
            else if (type == typeof(SystemIDCollection))
            {
                // ID and LocationID both come from the LocationID column, so this collection is
                // keyed by location.
                obj = new SystemIDCollection
                {
                    ID = r.AsInt64("LocationID"),
                    SystemID = r.AsInt64("SystemID"),
                    LocationID = r.AsInt64("LocationID")
                };
            }
            else if (type == typeof(ValueTuple<long, string>))
            {
                // Plain (ID, Name) pairs for lookups that need no domain class. The tuple is boxed
                // into obj like every other branch.
                obj = (r.AsInt64("ID"), r.AsString("Name"));
            }
            else if (type == typeof(RawData))
            {

                obj = new RawData
                {
                    INRawDataID = r.AsInt64("INRawDataID"),
                    Type = r.AsString("Type"),
                    Source = r.AsString("Source"),
                    Port = r.AsString("Port"),
                    Data = r.AsString("Data"),
                    Status = r.AsInt32("Status"),
                    ProcessID = r.AsInt64("ProcessID"),
                    IsSent = r.AsBoolean("IsSent"),
                    UTC = r.AsInt16("UTC")

                };
            }
            else
            {
                // Reached for any T1 not handled above; the error message includes the type.
                throw new NotSupportedException($"Unknown type: {type}.");
            }
            // Every branch funnels through one conversion so a single generic return path serves
            // all types.
            return (T1) Convert.ChangeType(obj, type);
        }

        /// <summary>
        /// Alternative Message mapping for rows with a different column set. It reads DataType,
        /// Source, UTC offset and LocalTime instead of the device and controller IDs, and does no
        /// zero-ID check.
        /// </summary>
        internal static T1 Create2<T1>(IDataRecord r)
        {
            var type = typeof(T1);
            object obj = null;
            if (type == typeof(Message))
            {
                // MessageType is fixed to UNKNOWN rather than read. The ?.Trim() calls strip
                // padding but leave a null column as null instead of throwing.
                obj = new Message
                {
                    ID = r.AsInt64("ID"),
                    MessageType = MessageType.UNKNOWN,
                    DataType = r.AsString("DataType")?.Trim(),
                    Body = r.AsString("Body")?.Trim(),
                    UtcTime = r.AsDateTime("UTCTime"),
                    Status = MessageStatus.PROCESSING,
                    Utc = r.AsInt16("UTC"),
                    LocalTime = r.AsDateTime("LocalTime"),
                    Source = r.AsString("Source")?.Trim()
                };
            }
            else
            {
                throw new NotSupportedException($"Unknown type: {type}.");
            }
            return (T1) Convert.ChangeType(obj, type);
        }

        /// <summary>
        /// Builds objects that reference one already-loaded parent type. The list must contain the
        /// parent under the ID read from the row, so parents are loaded first (e.g. brands before
        /// categories, categories before subcategories).
        /// </summary>
        internal static T1 Create<T1, T2>(IDataRecord r, ConcurrentSortedList<long, T2> list)
        {
            var type = typeof(T1);
            object obj = null;
            if (type == typeof(ProductCategory))
            {
                // The list is typed by T2, so each entry is converted to the concrete parent class
                // the branch expects. Passing a list of the wrong parent type fails at this
                // conversion.
                var brand = (Brand) Convert.ChangeType(list[r.AsInt64("BrandID")], typeof(Brand));
                obj = new ProductCategory
                {
                    ID = r.AsInt64("CategoryID"),
                    Brand = brand,
                    Name = r.AsString("Name")
                };
            }
            else if (type == typeof(ProductSubCategory))
            {
                // Subcategories resolve their parent through the CategoryID column against a list
                // of ProductCategory objects.
                var category = (ProductCategory) Convert.ChangeType(list[r.AsInt64("CategoryID")], typeof(ProductCategory));
                obj = new ProductSubCategory
                {
                    ID = r.AsInt64("SubcategoryID"),
                    Name = r.AsString("Name"),
                    Category = category
                };
            }
            else if (type == typeof(ProductItem))
            {
                var product = (Product) Convert.ChangeType(list[r.AsInt64("ProductID")], typeof(Product));
                // Quantity is stored as a float column and converted to decimal, e.g. 1.5f becomes
                // 1.5m. Amount and Price are read as decimals directly.
                obj = new ProductItem
                {
                    ID = r.AsInt64("ID"),
                    Product = product,
                    Amount = r.AsDecimal("Amount"),
                    Quantity = Convert.ToDecimal(r.AsFloat("Quantity")),
                    Price = r.AsDecimal("Price"),
                    Order = r.AsInt16("Order")
                };
            }
            else if (type == typeof(PaymentItem))
            {
                var payment = (Payment) Convert.ChangeType(list[r.AsInt64("PaymentID")], typeof(Payment));
                obj = new PaymentItem
                {
                    ID = r.AsInt64("ID"),
                    Payment = payment,
                    Amount = r.AsDecimal("Amount"),
                    Change = r.AsDecimal("Change"),
                    Tip = r.AsDecimal("Tip"),
                    Order = r.AsInt16("Order")
                };
            }
            else if (type == typeof(DiscountItem))
            {
                // Here the Quantity column is read as an integer, unlike ProductItem's float
                // quantity.
                var discount = (Discount) Convert.ChangeType(list[r.AsInt64("DiscountID")], typeof(Discount));
                // ParentID 0 means no parent. Any other value becomes a stub ProductItem carrying
                // only the ID, to be matched to the full item elsewhere.
                var parentId = r.AsInt64("ParentID");
                obj = new DiscountItem
                {
                    ID = r.AsInt64("ID"),
                    Discount = discount,
                    Amount = r.AsDecimal("Amount"),
                    Quantity = Convert.ToDecimal(r.AsInt32("Quantity")),
                    Order = r.AsInt16("Order"),
                    Parent = parentId == 0 ? null : new ProductItem {ID = parentId}
                };
            }
            else if (type == typeof(TaxItem))
            {
                var tax = (Tax) Convert.ChangeType(list[r.AsInt64("TaxID")], typeof(Tax));
                obj = new TaxItem
                {
                    ID = r.AsInt64("ID"),
                    Tax = tax,
                    Amount = r.AsDecimal("Amount"),
                    Order = r.AsInt16("Order")
                };
            }
            else if (type == typeof(Transaction))
            {
                // The Number column is an integer but is kept as text in NumberRaw. TypeID is cast
                // straight to the TransactionType enum, so its numeric values must line up with
                // the enum members.
                var loc = (Location) Convert.ChangeType(list[r.AsInt64("LocationID")], typeof(Location));
                obj = new Transaction
                {
                    ID = r.AsInt64("ID"),
                    TransactionDate = r.AsDateTime("Date"),
                    Gross = r.AsDecimal("Gross"),
                    Net = r.AsDecimal("Net"),
                    NumberRaw = r.AsInt32("Number").ToString(),
                    Type = (TransactionType) r.AsInt64("TypeID"),
                    Location = loc
                };
            }
            else if (type == typeof(Payment))
            {
                var category = (PaymentCategory) Convert.ChangeType(list[r.AsInt64("CategoryID")], typeof(PaymentCategory));
                obj = new Payment
                {
                    ID = r.AsInt64("ID"),
                    Name = r.AsString("Name"),
                    DisplayAs = r.AsString("DisplayAs"),
                    Category = category
                };
            }
            else if (type == typeof(Location))
            {
                var brand = (Brand) Convert.ChangeType(list[r.AsInt64("BrandID")], typeof(Brand));
                // Status keeps only the first character of the Status column; an empty string
                // gives '\0' through FirstOrDefault.
                obj = new Location
                {
                    ID = r.AsInt64("ID"),
                    GUID = r.AsGuid("GUID"),
                    Brand = brand,
                    Name = r.AsString("Name"),
                    UTC = r.AsInt16("UTC"),
                    Status = r.AsString("Status").FirstOrDefault(),
                    DisplayAs = r.AsString("DisplayAs"),
                    Identification = r.AsString("Identification"),
                    CountryCode = r.AsString("CountryCode"),
                    LanguageCode = r.AsString("LanguageCode"),
                    CurrencyCode = r.AsString("CurrencyCode"),
                    TimezoneName = r.AsString("TimezoneName")
                };
            }
            else if (type == typeof(Employee))
            {
                var loc = (Location) Convert.ChangeType(list[r.AsInt64("LocationID")], typeof(Location));
                obj = new Employee
                {
                    Location = loc,
                    ID = r.AsInt64("ID"),
                    Number = r.AsString("Number"),
                    Name = r.AsString("Name"),
                    DisplayAs = r.AsString("DisplayAs")
                };
            }
            else if (type == typeof(Manager))
            {
                var loc = (Location) Convert.ChangeType(list[r.AsInt64("LocationID")], typeof(Location));
                obj = new Manager
                {
                    Location = loc,
                    ID = r.AsInt64("EmployeeID"),
                    Number = r.AsString("Number"),
                    Name = r.AsString("Name")
                };
            }
            else
            {
                throw new NotSupportedException($"Unknown type: {type}.");
            }
            return (T1) Convert.ChangeType(obj, type);
        }

        /// <summary>
        /// Builds objects that need two different parent lookups, e.g. a location and a controller
        /// model for a Controller.
        /// </summary>
        internal static T1 Create<T1, T2, T3>(IDataRecord r, ConcurrentSortedList<long, T2> list1, ConcurrentSortedList<long, T3> list2)
        {
            var type = typeof(T1);
            object obj = null;
            if (type == typeof(Controller))
            {
                // Both lookups must succeed before the Controller is built, so the location list
                // and the controller model list must both be loaded.
                var location = (Location) Convert.ChangeType(list1[r.AsInt64("LocationID")], typeof(Location));
                var model = (ControllerModel) Convert.ChangeType(list2[r.AsInt64("ModelID")], typeof(ControllerModel));
                obj = new Controller
                {
                    ID = r.AsInt64("ID"),
                    GUID = r.AsGuid("GUID"),
                    Name = r.AsString("Name"),
                    Location = location,
                    Model = model,
                    ControllerInterfaceURL = r.AsString("ControllerInterfaceURL")
                };
                // Besides returning the new controller, this registers it on its shared Location
                // instance. Calling it twice for the same row adds the controller twice.
                location.Controllers.Add((Controller) obj);
            }
            else if (type == typeof(Register))
            {
                // A register's first lookup list holds controllers, so controllers are created
                // before registers.
                var controller = (Controller) Convert.ChangeType(list1[r.AsInt64("ControllerID")], typeof(Controller));
                var model = (RegisterModel) Convert.ChangeType(list2[r.AsInt64("ModelID")], typeof(RegisterModel));
                obj = new Register
                {
                    ID = r.AsInt64("ID"),
                    GUID = r.AsGuid("GUID"),
                    Controller = controller,
                    Model = model,
                    Name = r.AsString("Name"),
                    Number = r.AsInt32("Number"),
                    CameraNumber = r.AsInt16("CameraNumber"),
                    VideoHQ = r.AsBoolean("VideoHQ"),
                    VideoLQ = r.AsBoolean("VideoLQ"),
                    CameraID = r.AsInt64("CameraID")
                };
            }
            else
            {
                throw new NotSupportedException($"Unknown type: {type}.");
            }
            return (T1) Convert.ChangeType(obj, type);
        }

        /// <summary>
        /// Builds objects that need three parent lookups, in the order of the list parameters:
        /// category-like, register model, brand.
        /// </summary>
        internal static T1 Create<T1, T2, T3, T4>(IDataRecord r, ConcurrentSortedList<long, T2> list1, ConcurrentSortedList<long, T3> list2,
            ConcurrentSortedList<long, T4> list3)
        {
            var type = typeof(T1);
            object obj = null;
            // For Product, list1 holds subcategories, list2 register models and list3 brands,
            // matched through SubcategoryID, RegisterModelID and BrandID.
            if (type == typeof(Product))
            {
                var subcategory = (ProductSubCategory) Convert.ChangeType(list1[r.AsInt64("SubcategoryID")], typeof(ProductSubCategory));
                var registerModel = (RegisterModel) Convert.ChangeType(list2[r.AsInt64("RegisterModelID")], typeof(RegisterModel));
                var brand = (Brand) Convert.ChangeType(list3[r.AsInt64("BrandID")], typeof(Brand));
                obj = new Product
                {
                    ID = r.AsInt64("ID"),
                    SubCategory = subcategory,
                    RegisterModel = registerModel,
                    Brand = brand,
                    PLU = r.AsString("PLU"),
                    Name = r.AsString("Name"),
                    DisplayAs = r.AsString("DisplayAs"),
                    IsMealSet = r.AsBoolean("IsMealSet"),
                    IsQualifier = r.AsBoolean("IsModifier")
                };
            }
            else if (type == typeof(Discount))
            {
                var category = (DiscountCategory) Convert.ChangeType(list1[r.AsInt64("CategoryID")], typeof(DiscountCategory));
                var registerModel = (RegisterModel) Convert.ChangeType(list2[r.AsInt64("RegisterModelID")], typeof(RegisterModel));
                var brand = (Brand) Convert.ChangeType(list3[r.AsInt64("BrandID")], typeof(Brand));
                obj = new Discount
                {
                    ID = r.AsInt64("DiscountID"),
                    Category = category,
                    RegisterModel = registerModel,
                    Brand = brand,
                    Name = r.AsString("Name"),
                    DisplayAs = r.AsString("DisplayAs"),
                    IsTransactionDiscount = r.AsBoolean("IsTransactionDiscount"),
                    IsEmployeeMeal = r.AsBoolean("IsEmployeeMeal")
                };
            }
            // This overload has no final else branch, so for a T1 other than Product or Discount
            // the null obj reaches the conversion as is.
            return (T1) Convert.ChangeType(obj, type);
        }

        /// <summary>
        /// Writes database-assigned IDs back onto objects already in memory. The row carries the
        /// natural key columns used to find the object, plus the new ID (and sometimes a GUID or
        /// flags). The first match wins when several objects share a key.
        /// </summary>
        internal static void Update<T1>(IDataRecord r, IEnumerable<T1> list)
        {
            var type = typeof(T1);
            // Most branches below throw ArgumentException when no object matches. TimeClock and
            // EmployeeEvent rows without a match are ignored.
            if (type == typeof(Location))
            {
                var brandID = r.AsInt64("BrandID");
                var identification = r.AsString("Identification");
                // A location is identified by its Identification text, case-insensitively, within
                // one brand; the brand's ID must already be set for this to match.
                var item = list.Cast<Location>().FirstOrDefault(
                    l => string.Equals(l.Identification, identification, StringComparison.OrdinalIgnoreCase) && l.Brand.ID == brandID);
                if (item != null)
                {
                    item.ID = r.AsInt64("LocationID");
                    item.GUID = r.AsGuid("LocationGUID");
                }
                else
                {
                    throw new ArgumentException($"No location for brandID={brandID}, identification={identification}.");
                }
            }
            else if (type == typeof(Controller))
            {
                // A controller is found by model and location IDs, so the location's ID must
                // already have been updated from the database.
                var modelID = r.AsInt64("ModelID");
                var locationID = r.AsInt64("LocationID");
                var item = list.Cast<Controller>().FirstOrDefault(
                    c => c.Model.ID == modelID && c.Location.ID == locationID);
                if (item != null)
                {
                    item.ID = r.AsInt64("ControllerID");
                    item.GUID = r.AsGuid("ControllerGUID");
                }
                else
                {
                    throw new ArgumentException($"No controller for modelID={modelID}, locationID={locationID}.");
                }
            }
            else if (type == typeof(Register))
            {
                // Registers match by number within a controller whose ID was written back earlier,
                // so the controller update runs first.
                var number = r.AsInt32("Number");
                var controllerID = r.AsInt64("ControllerID");
                var item = list.Cast<Register>().FirstOrDefault(
                    p => p.Number == number && p.Controller.ID == controllerID);
                if (item != null)
                {
                    item.ID = r.AsInt64("RegisterID");
                    item.GUID = r.AsGuid("RegisterGUID");
                }
                else
                {
                    throw new ArgumentException($"No register for number={number}, controllerID={controllerID}");
                }
            }
            else if (type == typeof(Employee))
            {
                // Employee numbers compare case-insensitively within a location. Only the ID is
                // written back; employees carry no GUID here.
                var number = r.AsString("Number");
                var locationID = r.AsInt64("LocationID");
                var item = list.Cast<Employee>().FirstOrDefault(
                    e => string.Equals(e.Number, number, StringComparison.OrdinalIgnoreCase) && e.Location.ID == locationID);
                if (item != null)
                {
                    item.ID = r.AsInt64("EmployeeID");
                }
                else
                {
                    throw new ArgumentException($"No employee for number={number}, locationID={locationID}");
                }
            }
            else if (type == typeof(Manager))
            {
                var number = r.AsString("Number");
                var locationID = r.AsInt64("LocationID");
                var item = list.Cast<Manager>().FirstOrDefault(
                    m => string.Equals(m.Number, number, StringComparison.OrdinalIgnoreCase) && m.Location.ID == locationID);
                if (item != null)
                {
                    item.ID = r.AsInt64("EmployeeID");
                }
                else
                {
                    throw new ArgumentException($"No manager for number={number}, locationID={locationID}");
                }
            }
            else if (type == typeof(ProductSubCategory))
            {
                var name = r.AsString("Name");
                var categoryID = r.AsInt64("CategoryID");
                var item = list.Cast<ProductSubCategory>().FirstOrDefault(
                    i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase) && i.Category.ID == categoryID);
                if (item != null)
                    item.ID = r.AsInt64("SubcategoryID");
                else
                    throw new ArgumentException($"No product subcategory for name={name}, categoryID={categoryID}");
            }
            else if (type == typeof(ProductCategory))
            {
                var name = r.AsString("Name");
                var brandID = r.AsInt64("BrandID");
                var item = list.Cast<ProductCategory>().FirstOrDefault(
                    i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase) && i.Brand.ID == brandID);
                if (item != null)
                    item.ID = r.AsInt64("CategoryID");
                else
                    throw new ArgumentException($"No product category for name={name}, brandID={brandID}");
            }
            else if (type == typeof(Product))
            {
                var plu = r.AsString("PLU");
                var subcategoryID = r.AsInt64("SubCategoryID");
                var registerModelID = r.AsInt64("RegisterModelID");
                var brandID = r.AsInt64("BrandID");
                // A product matches only if PLU (case-insensitive), subcategory, register model,
                // brand and both flags agree. The IsMealSet and IsModifier columns are read again
                // for every candidate in the search.
                var item = list.Cast<Product>().FirstOrDefault(
                    p => string.Equals(p.PLU, plu, StringComparison.OrdinalIgnoreCase) && p.SubCategory.ID == subcategoryID && p.RegisterModel.ID == registerModelID &&
                         p.Brand.ID == brandID && p.IsMealSet == r.AsBoolean("IsMealSet") && p.IsQualifier == r.AsBoolean("IsModifier"));
                if (item != null)
                    item.ID = r.AsInt64("ProductID");
                else
                    throw new ArgumentException($"No product for plu={plu}, subcategoryID={subcategoryID}");
            }
            else if (type == typeof(Payment))
            {
                // Payments and taxes match by name alone, case-insensitively, with no brand or
                // location scope.
                var name = r.AsString("Name");
                var item = list.Cast<Payment>().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
                if (item != null)
                    item.ID = r.AsInt64("PaymentID");
                else
                    throw new ArgumentException($"No payment for name={name}");
            }
            else if (type == typeof(Tax))
            {
                var name = r.AsString("Name");
                var item = list.Cast<Tax>().FirstOrDefault(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));
                if (item != null)
                    item.ID = r.AsInt64("TaxID");
                else
                    throw new ArgumentException($"No tax for name={name}");
            }
            else if (type == typeof(Transaction))
            {
                // The transaction's natural key spans location, register, business day, unique
                // key, type and number; all six must match.
                var locationID = r.AsInt64("LocationID");
                var businessDayKey = r.AsInt32("BusinessDayKey");
                var registerID = r.AsInt64("RegisterID");
                var uniqueKey = r.AsInt64("UniqueKey");
                var typeID = (TransactionType) r.AsInt64("TypeID");
                var number = r.AsInt32("Number");
                var item = list.Cast<Transaction>().FirstOrDefault(
                    i => i.Location.ID == locationID && i.Register.ID == registerID && i.UniqueKey == uniqueKey && i.BusinessDayKey == businessDayKey &&
                         i.Type == typeID && i.Number == number);
                if (item != null)
                {
                    item.ID = r.AsInt64("TransactionID");
                    item.IsNew = r.AsBoolean("IsNew");
                    // The business-time keys are copied only when the database reports the
                    // transaction as already existing (IsNew false).
                    if (!item.IsNew)
                    {
                        item.BusinessTimeKey = r.AsInt16("BusinessTimeKey");
                        item.BusinessTimeExtKey = r.AsInt16("BusinessTimeExtKey");
                    }
                }
                else
                {
                    throw new ArgumentException($"No transaction for locationID={locationID}, registerID={registerID}, businessDayKey={businessDayKey}, uniqueKey={uniqueKey}");
                }
            }
            else if (type == typeof(CashOperation))
            {
                // Same keying as transactions except that the type takes no part in the match, and
                // the ID comes from the TransactionID column.
                var locationID = r.AsInt64("LocationID");
                var businessDayKey = r.AsInt32("BusinessDayKey");
                var registerID = r.AsInt64("RegisterID");
                var uniqueKey = r.AsInt64("UniqueKey");
                var typeID = (int) r.AsInt64("TypeID");
                var number = r.AsInt32("Number");
                var item = list.Cast<CashOperation>().FirstOrDefault(
                    i => i.Location.ID == locationID && i.Register.ID == registerID && i.UniqueKey == uniqueKey && i.BusinessDayKey == businessDayKey &&
                         i.Number == number);
                if (item != null)
                {
                    item.ID = r.AsInt64("TransactionID");
                    item.IsNew = r.AsBoolean("IsNew");
                    if (!item.IsNew)
                    {
                        item.BusinessTimeKey = r.AsInt16("BusinessTimeKey");
                    }
                }
                else
                {
                    throw new ArgumentException($"No cashoperation for locationID={locationID}, registerID={registerID} businessDayKey={businessDayKey}, uniqueKey={uniqueKey}");
                }
            }
            else if (type == typeof(DiscountCategory))
            {
                // Discount categories match by name, case-insensitively, and take their ID from
                // the CategoryID column.
                var name = r.AsString("Name");
                var item = list.Cast<DiscountCategory>().FirstOrDefault(
                    c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
                if (item != null)
                    item.ID = r.AsInt64("CategoryID");
                else
                    throw new ArgumentException($"No discount category for name={name}");
            }
            else if (type == typeof(Discount))
            {
                // The IsTransactionDiscount comparison is evaluated against the row for each
                // candidate discount. IsEmployeeMeal is not part of the match.
                var name = r.AsString("Name");
                var categoryID = r.AsInt64("CategoryID");
                var registerModelID = r.AsInt64("RegisterModelID");
                var brandID = r.AsInt64("BrandID");
                var item = list.Cast<Discount>().FirstOrDefault(
                    d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase) && d.Category.ID == categoryID && d.RegisterModel.ID == registerModelID &&
                         d.Brand.ID == brandID && d.IsTransactionDiscount == r.AsBoolean("IsTransactionDiscount"));
                if (item != null)
                    item.ID = r.AsInt64("DiscountID");
                else
                    throw new ArgumentException(
                        $"No discount for name={name}, categoryID={categoryID}, registerModelID={registerModelID}, brandID={brandID}.");
            }
            else if (type == typeof(Report))
            {
                // A report must also agree on business day, location, register and report type.
                var uniqueKey = r.AsString("Key");
                // The report key is compared exactly, with case; a missing report type reads as 0.
                var item = list.Cast<Report>().FirstOrDefault(
                    d => (d.Key.Equals(uniqueKey.ToString())) && d.BusinessDayKey == r.AsInt32("BusinessDayKey") && d.Location.ID == r.AsInt64("LocationID") &&
                         d.Register.ID == r.AsInt64("RegisterID") && (d.ReportType?.ID ?? 0) == r.AsInt64("ReportTypeID"));
                if (item != null)
                {
                    try
                    {
                        item.ID = r.AsInt64("ReportID");
                    }
                    catch (Exception e)
                    {
                        _ = e.Message;
                    }
                }
                else
                    throw new ArgumentException($"No report for name=2");
            }
            else if (type == typeof(ProductItem))
            {
                // The parent ID from the row is compared with 0 for top-level items, because a
                // missing Parent is treated as ID 0 in the search.
                var parentID = r.AsInt64("ParentID");
                var transactionID = r.AsInt64("TransactionID");
                var productID = r.AsInt64("ProductID");
                var productOrder = r.AsInt16("ProductOrder");
                var item = list.Cast<ProductItem>().FirstOrDefault(
                    p => (p.Parent != null ? p.Parent.ID : 0) == parentID && p.Transaction.ID == transactionID && p.Product.ID == productID && p.Order == productOrder);
                if (item != null)
                {
                    item.ID = r.AsInt64("TransactionProductID");
                }
                else
                    throw new ArgumentException($"No transaction product for transactionID={transactionID}, productID={productID}, productOrder={productOrder}");
            }
            else if (type == typeof(EmployeeEvent))
            {
                // Attendance rows carry a text key; an event whose Description equals it gets the
                // time clock ID.
                var attendanceKey = r.AsString("Key");
                var item = list.
                    Cast<EmployeeEvent>().
                    FirstOrDefault(p => (p.Description.Equals(attendanceKey)));
                // With no Description match, every event whose MatchingKey equals the key gets the
                // ID, so one row can update several events. An exception from one event does not
                // stop the loop.
                if (item == null) {
                    IEnumerable<EmployeeEvent> items = (from p in list.Cast<EmployeeEvent>() where p.MatchingKey.Equals(attendanceKey) select p);
                    foreach (var e in items)
                    {
                        try
                        {
                            e.TimeClock.ID = r.AsInt64("ID");
                        }
                        catch (Exception) { }
                    }
                }
                else
                {
                    try
                    {
                        item.TimeClock.ID = r.AsInt64("ID");
                    }
                    catch (Exception) { }
                }
            }
            else if (type == typeof(TimeClock))
            {
                var employeeID = r.AsInt64("EmployeeID");
                var businessDayKey = r.AsInt32("BusinessDayKey");
                var description = r.AsString("Description");
                // A null description on either the object or the row acts as a wildcard, so only
                // employee and business day then need to agree.
                var item = list.Cast<TimeClock>().FirstOrDefault(
                     tc => tc.Employee.ID == employeeID && tc.BusinessDayKey == businessDayKey && (tc.Description == null || description == null || (tc.Description.Equals(description))));
                // Unlike most branches, a TimeClock with no match is skipped silently.
                if (item != null)
                {
                    item.ID = r.AsInt64("EmployeeAttendanceID");
                }
            }
            else if (type == typeof(ReportType))
            {
                var registerModelID = r.AsInt64("RegisterModelID");
                var reportTypeID = r.AsInt64("ReportTypeID");
                var name = r.AsString("Name");
                // The name is compared exactly, with case, within one register model.
                var item = list.Cast<ReportType>().FirstOrDefault(
                    x => x.RegisterModelID == registerModelID && x.Name.Equals(name));

                if (item != null)
                {
                    // The same database value is stored both as the object's ID and as its
                    // ReportTypeID.
                    item.ID = reportTypeID;
                    item.ReportTypeID = reportTypeID;
                }
                else
                    throw new ArgumentException($"No report type for = {name}");
            }
            else
            {
                // Any type without a branch here throws, so adding a new persisted type needs its
                // own matching rule above.
                throw new NotSupportedException($"Unknown type: {type}.");
            }
        }
        /// <summary>
        /// Links transactions to their definition rows. The match uses the transaction's database
        /// ID, so Update for Transaction must already have set that ID, or this throws
        /// ArgumentException.
        /// </summary>
        internal static void UpdateDefinition(IDataRecord dataRecord, IEnumerable<Transaction> list)
        {
            var transactionID = dataRecord.AsInt64("TransactionID");
            var item = list.FirstOrDefault(i => i.ID == transactionID);
            if (item != null)
            {
                item.DefinitionID = dataRecord.AsInt64("TransactionDefinitionID");
            }
            else
                throw new ArgumentException($"No transaction for TransactionID={transactionID}");
        }

        /// <summary>
        /// Looser transaction match used when only location, business day and unique key are known;
        /// register, type and number are ignored.
        /// </summary>
        internal static void Update2<T1>(IDataRecord r, IEnumerable<T1> list)
        {
            var type = typeof(T1);
            if (type == typeof(Transaction))
            {
                var locationID = r.AsInt64("LocationID");
                var businessDayKey = r.AsInt32("BusinessDayKey");
                var uniqueKey = r.AsInt64("UniqueKey");
                // Unlike Update, a missing match here throws nothing and the row is skipped.
                var item = list.Cast<Transaction>().FirstOrDefault(
                    i => i.Location.ID == locationID && i.UniqueKey == uniqueKey && i.BusinessDayKey == businessDayKey);
                if (item != null)
                {
                    item.ID = r.AsInt64("TransactionID");
                    // Any transaction matched through this path is marked new regardless of the
                    // row's contents.
                    item.IsNew = true;
                }
            }
            else
            {
                throw new NotSupportedException($"Unknown type: {type}.");
            }
        }
    }
}
