/*
 * Builds the SqlParameter arrays that stored-procedure calls need; nothing here opens a connection
 * or runs a command. The generic Prepare and PrepareCache methods pick a branch from the runtime
 * type of the list they are given. Each branch copies the parsed domain objects into a DataTable,
 * which is sent as a table-valued parameter of a [Parser] or [ParserCache] table type. The
 * remaining methods and nested classes build small scalar sets for messages, registration,
 * exceptions, service checks and text overlays. Every call returns a new array, and output
 * parameters in that array must be read back after the command has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using PrisaZa.EventBasedCommunication;
using PrisaZa.BriteFen.Objects.Actions;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Communication;
using PrisaZa.BriteFen.Objects.Discounts;
using PrisaZa.BriteFen.Objects.EmployeeEvents;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.BriteFen.Objects.Payments;
using PrisaZa.BriteFen.Objects.Products;
using PrisaZa.BriteFen.Objects.Receipts;
using PrisaZa.BriteFen.Objects.Reports;
using PrisaZa.BriteFen.Objects.TimeClocks;
using PrisaZa.BriteFen.Objects.Transactions;
using PrisaZa.BriteFen.Objects.Taxes;

namespace PrisaZa.BriteFen.Database
{
    /// <summary>
    /// A static holder of parameter factories with no fields. No call depends on another, so the
    /// methods can be called in any order and from any thread. Each DataTable built here lists its
    /// columns in the order of the matching server table type, because SqlClient binds DataTable
    /// columns to table-valued parameter columns by position, not by name.
    /// </summary>
    public static class PARAMS
    {
        #region Parser

        internal static SqlParameter[] Prepare<T>(long processID, IEnumerable<T> list)
        {
            // Every case assigns this before its break, and the default case throws, so the method
            // never returns null.
            SqlParameter[] result = null;

            // Cases are tested from top to bottom, and the first type pattern that matches wins. A
            // null list matches no pattern and falls to default. IEnumerable<T> is covariant for
            // reference types, so a list of a subtype also matches a case for its base type. That
            // makes the order of cases significant whenever related element types are involved.
            switch (list)
            {
                #region Location

                // Controller rows carry no ID of their own. A controller is described only by its
                // location, model, name and display text.
                case IEnumerable<Controller> controllers:
                    {
                        // The four columns must stay in this order to line up with
                        // [Parser].[Controllers]. Renaming a column here changes nothing on the
                        // server, but reordering or inserting one shifts every later value into
                        // the wrong server column.
                        var table = new DataTable();
                        table.Columns.AddRange(new[]
                        {
                            new DataColumn("LocationID", typeof(long)),
                            new DataColumn("ModelID", typeof(long)),
                            new DataColumn("Name", typeof(string)),
                            new DataColumn("DisplayAs", typeof(string))
                        });

                        // c.Location and c.Model are dereferenced without a null check. A
                        // controller missing either one throws NullReferenceException, and in that
                        // case no parameters are returned for the list.
                        controllers.ForEach(c =>
                        {
                            table.Rows.Add(
                                c.Location.ID,
                                c.Model.ID,
                                c.Name,
                                c.DisplayAs);
                        });

                        // The pair is @ProcessID as a plain bigint plus the table as a Structured
                        // value. TypeName must name an existing user-defined table type whose
                        // column count and types match the DataTable. A mismatch only surfaces
                        // when the command executes.
                        result = new[]
                        {
                            new SqlParameter
                            {
                                // The $ prefix has no placeholders, so the name is the literal
                                // string; the same holds for the other interpolated literals here.
                                ParameterName = $"@ProcessID",
                                SqlDbType = SqlDbType.BigInt,
                                Value = processID
                            },
                            new SqlParameter
                            {
                                ParameterName = $"@Controllers",
                                SqlDbType = SqlDbType.Structured,
                                TypeName = $"[Parser].[Controllers]",
                                Value = table
                            }
                        };
                        break;
                    }

                // Unlike controllers, register rows include the register's own ID first. Each row
                // links to a controller through Controller.ID and to a model through Model.ID, so
                // both objects must be non-null.
                case IEnumerable<Register> registers:
                    {
                        var table = new DataTable
                        {
                            Columns =
                            {
                                new DataColumn("ID", typeof(long)),
                                new DataColumn("ModelID", typeof(long)),
                                new DataColumn("ControllerID", typeof(long)),
                                new DataColumn("Name", typeof(string)),
                                new DataColumn("Number", typeof(int))
                            }
                        };

                        // Number goes into an int column. The values are added in the same order
                        // as the five columns declared above.
                        registers.ForEach(r => { table.Rows.Add(r.ID, r.Model.ID, r.Controller.ID, r.Name, r.Number); });

                        result = new SqlParameter[]
                        {
                            new SqlParameter
                            {
                                ParameterName = $"@ProcessID",
                                SqlDbType = SqlDbType.BigInt,
                                Value = processID
                            },
                            new SqlParameter
                            {
                                ParameterName = $"@Registers",
                                SqlDbType = SqlDbType.Structured,
                                TypeName = $"[Parser].[Registers]",
                                Value = table
                            }
                        };
                        break;
                    }

                // Employee rows send Number as a string column and tie each employee to a location
                // through Location.ID, which must be non-null.
                case IEnumerable<Employee> employees:
                    {
                        var table = new DataTable
                        {
                            Columns =
                            {
                                new DataColumn("ID", typeof(long)),
                                new DataColumn("LocationID", typeof(long)),
                                new DataColumn("Name", typeof(string)),
                                new DataColumn("Number", typeof(string))
                            }
                        };

                        // The row order is ID, location, name, number, matching the column list
                        // above.
                        employees.ForEach(e => { table.Rows.Add(e.ID, e.Location.ID, e.Name, e.Number); });

                        result = new SqlParameter[]
                        {
                            new SqlParameter
                            {
                                ParameterName = $"@ProcessID",
                                SqlDbType = SqlDbType.BigInt,
                                Value = processID
                            },
                            new SqlParameter
                            {
                                ParameterName = $"@Employees",
                                SqlDbType = SqlDbType.Structured,
                                TypeName = $"[Parser].[Employees]",
                                Value = table
                            }
                        };
                        break;
                    }

                // Managers use the same four-column shape as employees but go to a separate table
                // type under the @Managers name.
                case IEnumerable<Manager> managers:
                    {
                        var table = new DataTable
                        {
                            Columns =
                            {
                                new DataColumn("ID", typeof(long)),
                                new DataColumn("LocationID", typeof(long)),
                                new DataColumn("Name", typeof(string)),
                                new DataColumn("Number", typeof(string))
                            }
                        };

                        managers.ForEach(m => { table.Rows.Add(m.ID, m.Location.ID, m.Name, m.Number); });

                        result = new SqlParameter[]
                        {
                            new SqlParameter
                            {
                                ParameterName = $"@ProcessID",
                                SqlDbType = SqlDbType.BigInt,
                                Value = processID
                            },
                            new SqlParameter
                            {
                                ParameterName = $"@Managers",
                                SqlDbType = SqlDbType.Structured,
                                TypeName = $"[Parser].[Managers]",
                                Value = table
                            }
                        };
                        break;
                    }

                #endregion Location

                #region Products

                // Subcategory rows put Name before CategoryID. This order differs from the
                // category case below, where the parent key comes last, so each case must be kept
                // aligned with its own table type.
                case IEnumerable<ProductSubCategory> subcategories:
                    {
                        var table = new DataTable
                        {
                            Columns =
                            {
                                new DataColumn("ID", typeof(long)),
                                new DataColumn("Name", typeof(string)),
                                new DataColumn("CategoryID", typeof(long))
                            }
                        };

                        subcategories.ForEach(s => { table.Rows.Add(s.ID, s.Name, s.Category.ID); });

                        result = new SqlParameter[]
                        {
                            new SqlParameter
                            {
                                ParameterName = $"@ProcessID",
                                SqlDbType = SqlDbType.BigInt,
                                Value = processID
                            },
                            new SqlParameter
                            {
                                ParameterName = $"@Subcategories",
                                SqlDbType = SqlDbType.Structured,
                                TypeName = $"[Parser].[Subcategories]",
                                Value = table
                            }
                        };
                        break;
                    }

                // Category rows reference their brand through Brand.ID. Because ProductCategory
                // and DiscountCategory are separate cases, both send a parameter named
                // @Categories, but under different TypeNames.
                case IEnumerable<ProductCategory> categories:
                    {
                        var table = new DataTable
                        {
                            Columns =
                            {
                                new DataColumn("ID", typeof(long)),
                                new DataColumn("Name", typeof(string)),
                                new DataColumn("BrandID", typeof(long))
                            }
                        };

                        categories.ForEach(c => { table.Rows.Add(c.ID, c.Name, c.Brand.ID); });

                        result = new SqlParameter[]
                        {
                            new SqlParameter
                            {
                                ParameterName = $"@ProcessID",
                                SqlDbType = SqlDbType.BigInt,
                                Value = processID
                            },
                            new SqlParameter
                            {
                                ParameterName = $"@Categories",
                                SqlDbType = SqlDbType.Structured,
                                TypeName = $"[Parser].[Categories]",
                                Value = table
                            }
                        };
                        break;
                    }

                // Product rows take four foreign keys from navigation objects: SubCategory,
                // RegisterModel and Brand, plus the product's own ID. All of these objects must be
                // set. The two flag columns close the row.
                case IEnumerable<Product> products:
                    {
                        var table = new DataTable
                        {
                            Columns =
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
                            }
                        };

                        // An explicit loop is used here so that the per-product flag locals below
                        // are fresh for every row.
                        foreach (var product in products)
                        {
                            // The flags are sent as true or NULL, never as false. A product with
                            // IsMealSet false and IsQualifier true produces the row values null
                            // and true. A null entry leaves that DataRow column at its default
                            // value, which is DBNull, because no DefaultValue is set.
                            bool? isMealSet = null, isQualifier = null;

                            if (product.IsMealSet) isMealSet = true;
                            if (product.IsQualifier) isQualifier = true;

                            // The values map by position, so IsQualifier fills the column declared
                            // as IsModifier.
                            table.Rows.Add(
                                product.ID,
                                product.SubCategory.ID,
                                product.RegisterModel.ID,
                                product.Brand.ID,
                                product.PLU,
                                product.Name,
                                product.DisplayAs,
                                isMealSet,
                                isQualifier
                            );
                        }

                        result = new SqlParameter[]
                        {
                            new SqlParameter
                            {
                                ParameterName = $"@ProcessID",
                                SqlDbType = SqlDbType.BigInt,
                                Value = processID
                            },
                            new SqlParameter
                            {
                                ParameterName = $"@Products",
                                SqlDbType = SqlDbType.Structured,
                                TypeName = $"[Parser].[Products]",
                                Value = table
                            }
                        };
                        break;
                    }

                #endregion Products

                #region General

                // Location rows carry no location ID. Each row sends the owning brand, the names,
                // the Identification text and the UTC value as an int.
                case IEnumerable<Location> locations:
                    {
                        var table = new DataTable
                        {
                            Columns =
                            {
                                new DataColumn("BrandID", typeof(long)),
                                new DataColumn("Name", typeof(string)),
                                new DataColumn("DisplayAs", typeof(string)),
                                new DataColumn("Identification", typeof(string)),
                                new DataColumn("UTC", typeof(int))
                            }
                        };

                        locations.ForEach(l =>
                        {
                            // l.Brand must be non-null. l.UTC lands in the int column, so its
                            // value has to be convertible to int when the row is added.
                            table.Rows.Add(l.Brand.ID, l.Name, l.DisplayAs, l.Identification, l.UTC);
                        });

                        result = new SqlParameter[]
                        {
                            new SqlParameter
                            {
                                ParameterName = $"@ProcessID",
                                SqlDbType = SqlDbType.BigInt,
                                Value = processID
                            },
                            new SqlParameter
                            {
                                ParameterName = $"@Locations",
                                SqlDbType = SqlDbType.Structured,
                                TypeName = $"[Parser].[Locations]",
                                Value = table
                            }
                        };
                        break;
                    }

                // The widest table in this method. The 27 columns split into identity and keys,
                // status flags, money totals, and link fields, and their order must match
                // [Parser].[Transactions] exactly.
                case IEnumerable<Transaction> transactions:
                    {
                        var table = new DataTable
                        {
                            Columns =
                            {
                                new DataColumn("ID", typeof(long)),
                                new DataColumn("LocationID", typeof(long)),
                                new DataColumn("RegisterID", typeof(long)),
                                new DataColumn("EmployeeID", typeof(long)),
                                new DataColumn("TypeID", typeof(long)),
                                new DataColumn("Date", typeof(DateTime)),
                                new DataColumn("BusinessDayKey", typeof(int)),
                                new DataColumn("BusinessTimeKey", typeof(short)),
                                new DataColumn("BusinessTimeExtKey", typeof(short)),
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
                                new DataColumn("EmployeeMealCount", typeof(short)),
                                new DataColumn("EmployeeMealValue", typeof(decimal)),
                                new DataColumn("UniqueKey", typeof(long)),
                                new DataColumn("OriginalID", typeof(long)),
                                new DataColumn("ParentTransactionID", typeof(long)),
                                new DataColumn("VideoDateTime", typeof(DateTime)),
                                new DataColumn("CorrectedProductsValue", typeof(decimal))
                            }
                        };

                        // The optional fields are declared inside the loop body. Because of that,
                        // a flag or amount set for one transaction can never carry over into the
                        // next row.
                        foreach (var transaction in transactions)
                        {
                            // The same true-or-NULL encoding as for products applies: a false flag
                            // is sent as NULL so the server receives only affirmative markers.
                            bool? isVoid = null,
                                isRefund = null,
                                isCorrected = null,
                                isCustomerSale = null,
                                isSuspiciousSystem = null;

                            // The optional amount and count fields below stay NULL unless the
                            // matching flag on the transaction is set.
                            double? suspiciousFactor = null;
                            decimal? discount = null;
                            short? employeeMealCount = null;
                            decimal? employeeMealValue = null;

                            if (transaction.IsVoid) isVoid = true;
                            if (transaction.IsRefund) isRefund = true;
                            if (transaction.IsCorrected) isCorrected = true;
                            if (transaction.IsCustomerSale) isCustomerSale = true;

                            // The factor is copied only together with the suspicious flag. A
                            // transaction with IsSuspicious false and a SuspiciousFactor of 0.8
                            // sends NULL for both columns, so the factor is ignored.
                            if (transaction.IsSuspicious)
                            {
                                isSuspiciousSystem = true;
                                suspiciousFactor = transaction.SuspiciousFactor;
                            }

                            // Discount is sent only when IsDiscount is set. A value of 2.50 with
                            // IsDiscount false arrives as NULL, not as 2.50.
                            if (transaction.IsDiscount)
                                discount = transaction.Discount;

                            // The count and the value of employee meals are either both filled or
                            // both NULL, depending on IsEmployeeMeal.
                            if (transaction.IsEmployeeMeal)
                            {
                                employeeMealCount = transaction.EmployeeMealCount;
                                employeeMealValue = transaction.EmployeeMealAmount;
                            }

                            // Type is an enum cast to long to fill TypeID, and Number is turned
                            // into text with ToString. Parent?.ID yields null for a transaction
                            // without a parent, which leaves ParentTransactionID as DBNull. The
                            // last value, VoidAmount, lands in the column declared as
                            // CorrectedProductsValue because binding is by position.
                            table.Rows.Add(
                                transaction.ID,
                                transaction.Location.ID,
                                transaction.Register.ID,
                                transaction.Employee.ID,
                                (long) transaction.Type,
                                transaction.TransactionDate,
                                transaction.BusinessDayKey,
                                transaction.BusinessTimeKey,
                                transaction.BusinessTimeExtKey,
                                transaction.Number.ToString(),

                                isVoid,
                                isRefund,
                                isCorrected,
                                isCustomerSale,
                                isSuspiciousSystem,
                                suspiciousFactor,

                                transaction.Gross,
                                transaction.Net,
                                transaction.Tax,
                                discount,
                                employeeMealCount,
                                employeeMealValue,

                                transaction.UniqueKey,
                                transaction.OriginalID,
                                transaction.Parent?.ID,
                                transaction.VideoDateTime,
                                transaction.VoidAmount);
                        }

                        // The transaction table is sent as @Transactions of type
                        // [Parser].[Transactions], after @ProcessID like the other cases.
                        result = new SqlParameter[]
                        {
                            new SqlParameter
                            {
                                ParameterName = $"@ProcessID",
                                SqlDbType = SqlDbType.BigInt,
                                Value = processID
                            },
                            new SqlParameter
                            {
                                ParameterName = $"@Transactions",
                                SqlDbType = SqlDbType.Structured,
                                TypeName = $"[Parser].[Transactions]",
                                Value = table
                            }
                        };
                        break;
                    }

                // Report-receipt rows link to the report through ReceiptObject, whose ID fills
                // ReportID and whose BusinessDayKey fills the day column. Body is sent as the
                // String column.
                case IEnumerable<ReportReceipt> reportReceipts:
                    {
                        var table = new DataTable
                        {
                            Columns =
                            {
                                new DataColumn("ID", typeof(long)),
                                new DataColumn("ReportID", typeof(long)),
                                new DataColumn("String", typeof(string)),
                                new DataColumn("BusinessDayKey", typeof(int))
                            }
                        };

                        reportReceipts.ForEach(r =>
                        {
                            // r.ReceiptObject must be non-null, since both its ID and its
                            // BusinessDayKey are read from it.
                            table.Rows.Add(r.ID, r.ReceiptObject.ID, r.Body, r.ReceiptObject.BusinessDayKey);
                        });

                        result = new SqlParameter[]
                        {
                            new SqlParameter
                            {
                                ParameterName = $"@ProcessID",
                                SqlDbType = SqlDbType.BigInt,
                                Value = processID
                            },
                            new SqlParameter
                            {
                                ParameterName = $"@Receipts",
                                SqlDbType = SqlDbType.Structured,
                                TypeName = $"[Parser].[RegisterReportContents]",
                                Value = table
                            }
                        };
                        break;
                    }

                // Transaction receipts use the same @Receipts parameter name as report receipts
                // but target [Parser].[TransactionReceipts_v2]. Here ReceiptObject.ID fills
                // TransactionID, and the row also takes the business time key and a Comment.
                case IEnumerable<Receipt> receipts:
                    {
                        var table = new DataTable
                        {
                            Columns =
                            {
                                new DataColumn("ID", typeof(long)),
                                new DataColumn("TransactionID", typeof(long)),
                                new DataColumn("String", typeof(string)),
                                new DataColumn("BusinessDayKey", typeof(int)),
                                new DataColumn("BusinessTimeKey", typeof(short)),
                                new DataColumn("Comment", typeof(string)),
                            }
                        };

                        receipts.ForEach(r =>
                        {
                            // ReceiptObject supplies ID, BusinessDayKey and BusinessTimeKey; Body
                            // and Comment come from the receipt itself.
                            table.Rows.Add(r.ID, r.ReceiptObject.ID, r.Body, r.ReceiptObject.BusinessDayKey,
                                r.ReceiptObject.BusinessTimeKey, r.Comment);
                        });

                        result = new SqlParameter[]
                        {
                            new SqlParameter
                            {
                                ParameterName = $"@ProcessID",
                                SqlDbType = SqlDbType.BigInt,
                                Value = processID
                            },
                            new SqlParameter
                            {
                                ParameterName = $"@Receipts",
                                SqlDbType = SqlDbType.Structured,
                                TypeName = $"[Parser].[TransactionReceipts_v2]",
                                Value = table
                            }
                        };
                        break;
                    }

                // Payment definitions carry only an ID, the category's ID and a name; c.Category
                // must be non-null.
                case IEnumerable<Payment> payments:
                    {
                        var table = new DataTable
                        {
                            Columns =
                            {
                                new DataColumn("ID", typeof(long)),
                                new DataColumn("CategoryID", typeof(long)),
                                new DataColumn("Name", typeof(string))
                            }
                        };

                        payments.ForEach(c => { table.Rows.Add(c.ID, c.Category.ID, c.Name); });

                        result = new SqlParameter[]
                        {
                            new SqlParameter
                            {
                                ParameterName = $"@ProcessID",
                                SqlDbType = SqlDbType.BigInt,
                                Value = processID
                            },
                            new SqlParameter
                            {
                                ParameterName = $"@Payments",
                                SqlDbType = SqlDbType.Structured,
                                TypeName = $"[Parser].[Payments]",
                                Value = table
                            }
                        };
                        break;
                    }

                // Tax definitions are the smallest case, with two columns: ID and Name.
                case IEnumerable<Tax> taxes:
                    {
                        var table = new DataTable
                        {
                            Columns =
                            {
                                new DataColumn("ID", typeof(long)),
                                new DataColumn("Name", typeof(string))
                            }
                        };

                        taxes.ForEach(c => { table.Rows.Add(c.ID, c.Name); });

                        result = new SqlParameter[]
                        {
                            new SqlParameter
                            {
                                ParameterName = $"@ProcessID",
                                SqlDbType = SqlDbType.BigInt,
                                Value = processID
                            },
                            new SqlParameter
                            {
                                ParameterName = $"@Taxes",
                                SqlDbType = SqlDbType.Structured,
                                TypeName = $"[Parser].[Taxes]",
                                Value = table
                            }
                        };
                        break;
                    }

                // Discount categories share the @Categories parameter name with product
                // categories. The separate TypeName [Parser].[DiscountCategories] is what tells
                // them apart on the server.
                case IEnumerable<DiscountCategory> categories:
                    {
                        var table = new DataTable
                        {
                            Columns =
                            {
                                new DataColumn("ID", typeof(long)),
                                new DataColumn("Name", typeof(string))
                            }
                        };

                        categories.ForEach(c => { table.Rows.Add(c.ID, c.Name); });

                        result = new SqlParameter[]
                        {
                            new SqlParameter
                            {
                                ParameterName = $"@ProcessID",
                                SqlDbType = SqlDbType.BigInt,
                                Value = processID
                            },
                            new SqlParameter
                            {
                                ParameterName = $"@Categories",
                                SqlDbType = SqlDbType.Structured,
                                TypeName = $"[Parser].[DiscountCategories]",
                                Value = table
                            }
                        };
                        break;
                    }

                // Discount definitions go to the [Parser].[Discounts2] type with eight columns.
                // These include the category, register model and brand keys, which must all be
                // present on the discount.
                case IEnumerable<Discount> discounts:
                    {
                        var table = new DataTable
                        {
                            Columns =
                            {
                                new DataColumn("ID", typeof(long)),
                                new DataColumn("CategoryID", typeof(long)),
                                new DataColumn("RegisterModelID", typeof(long)),
                                new DataColumn("BrandID", typeof(long)),
                                new DataColumn("Name", typeof(string)),
                                new DataColumn("DisplayAs", typeof(string)),
                                new DataColumn("IsTransactionDiscount", typeof(bool)),
                                new DataColumn("IsEmployeeMeal", typeof(bool))
                            }
                        };

                        foreach (var d in discounts)
                        {
                            // As with products, a false IsTransactionDiscount becomes NULL rather
                            // than false.
                            bool? isTransactionDiscount = null;
                            if (d.IsTransactionDiscount) isTransactionDiscount = true;

                            // IsEmployeeMeal is passed as it stands, so unlike the flag above it
                            // arrives as 0 when false and as 1 when true.
                            table.Rows.Add(
                                d.ID,
                                d.Category.ID,
                                d.RegisterModel.ID,
                                d.Brand.ID,
                                d.Name,
                                d.DisplayAs,
                                isTransactionDiscount,
                                d.IsEmployeeMeal
                            );
                        }

                        result = new SqlParameter[]
                        {
                            new SqlParameter
                            {
                                ParameterName = $"@ProcessID",
                                SqlDbType = SqlDbType.BigInt,
                                Value = processID
                            },
                            new SqlParameter
                            {
                                ParameterName = $"@Discounts",
                                SqlDbType = SqlDbType.Structured,
                                TypeName = $"[Parser].[Discounts2]",
                                Value = table
                            }
                        };
                        break;
                    }

                #endregion General

                #region Items

                // Product lines of transactions. Each row repeats the parent transaction's
                // location, register, employee, type and business time keys, so the server table
                // receives them without a lookup. p.Transaction and its Location, Register and
                // Employee must all be non-null.
                case IEnumerable<ProductItem> productItems:
                    {
                        var table = new DataTable
                        {
                            Columns =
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
                                new DataColumn("BusinessTimeKey", typeof(short)),
                                new DataColumn("BusinessTimeExtKey", typeof(short)),
                                new DataColumn("ParentID", typeof(long)),
                                new DataColumn("CorrectionTypeID", typeof(long))
                            }
                        };

                        // Quantity goes into a float column and Order into ProductOrder.
                        // Parent?.ID is null for a top-level line, leaving ParentID as DBNull.
                        // CorrectionType is an enum cast to long.
                        productItems.ForEach(p =>
                        {
                            table.Rows.Add(
                                p.Transaction.ID,
                                p.Product.ID,
                                p.Amount,
                                p.Price,
                                p.Quantity,
                                p.Order,
                                p.Transaction.Location.ID,
                                p.Transaction.Register.ID,
                                p.Transaction.Employee.ID,
                                (long) p.Transaction.Type,
                                p.Transaction.BusinessDayKey,
                                p.Transaction.BusinessTimeKey,
                                p.Transaction.BusinessTimeExtKey,
                                p.Parent?.ID,
                                (long) p.CorrectionType
                            );
                        });

                        result = new SqlParameter[]
                        {
                            new SqlParameter
                            {
                                ParameterName = $"@ProcessID",
                                SqlDbType = SqlDbType.BigInt,
                                Value = processID
                            },
                            new SqlParameter
                            {
                                ParameterName = $"@TransactionProducts",
                                SqlDbType = SqlDbType.Structured,
                                TypeName = $"[Parser].[TransactionProducts_v2]",
                                Value = table
                            }
                        };
                        break;
                    }

                // Discount lines use the same repeated transaction fields as product lines. Their
                // Quantity column is an int, and they have ParentID but no correction type column.
                case IEnumerable<DiscountItem> discountItems:
                    {
                        var table = new DataTable
                        {
                            Columns =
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
                                new DataColumn("BusinessTimeKey", typeof(short)),
                                new DataColumn("BusinessTimeExtKey", typeof(short)),
                                new DataColumn("ParentID", typeof(long)),
                            }
                        };

                        // d.Discount and d.Transaction, with its Location, Register and Employee,
                        // are dereferenced directly. Only Parent is read through ?., so it is the
                        // only optional link.
                        discountItems.ForEach(d =>
                        {
                            table.Rows.Add(
                                d.Transaction.ID,
                                d.Discount.ID,
                                d.Amount,
                                d.Quantity,
                                d.Order,
                                d.Transaction.Location.ID,
                                d.Transaction.Register.ID,
                                d.Transaction.Employee.ID,
                                (long) d.Transaction.Type,
                                d.Transaction.BusinessDayKey,
                                d.Transaction.BusinessTimeKey,
                                d.Transaction.BusinessTimeExtKey,
                                d.Parent?.ID
                            );
                        });

                        result = new SqlParameter[]
                        {
                            new SqlParameter
                            {
                                ParameterName = $"@ProcessID",
                                SqlDbType = SqlDbType.BigInt,
                                Value = processID
                            },
                            new SqlParameter
                            {
                                ParameterName = $"@TransactionDiscounts",
                                SqlDbType = SqlDbType.Structured,
                                TypeName = $"[Parser].[TransactionDiscounts]",
                                Value = table
                            }
                        };

                        break;
                    }

                // Tax lines have no quantity and no parent column. Each row is the tax ID, the
                // amount, its order and the repeated transaction fields.
                case IEnumerable<TaxItem> taxItems:
                    {
                        var table = new DataTable
                        {
                            Columns =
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
                                new DataColumn("BusinessTimeKey", typeof(short)),
                                new DataColumn("BusinessTimeExtKey", typeof(short))
                            }
                        };

                        // The cast to long on Type follows the same TypeID rule as in the other
                        // item cases.
                        taxItems.ForEach(p =>
                        {
                            table.Rows.Add(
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
                                p.Transaction.BusinessTimeExtKey);
                        });

                        result = new SqlParameter[]
                        {
                            new SqlParameter
                            {
                                ParameterName = $"@ProcessID",
                                SqlDbType = SqlDbType.BigInt,
                                Value = processID
                            },
                            new SqlParameter
                            {
                                ParameterName = $"@TransactionTaxes",
                                SqlDbType = SqlDbType.Structured,
                                TypeName = $"[Parser].[TransactionTaxes]",
                                Value = table
                            }
                        };
                        break;
                    }

                // Payment lines add Change and Tip next to Amount. These three decimal columns are
                // followed by PaymentOrder and the repeated transaction fields.
                case IEnumerable<PaymentItem> paymentItems:
                    {
                        var table = new DataTable
                        {
                            Columns =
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
                                new DataColumn("BusinessTimeKey", typeof(short)),
                                new DataColumn("BusinessTimeExtKey", typeof(short))
                            }
                        };

                        // p.Payment.ID fills PaymentID. All other keys come through p.Transaction.
                        paymentItems.ForEach(p =>
                        {
                            table.Rows.Add(
                                p.Transaction.ID,
                                p.Payment.ID,
                                p.Amount,
                                p.Change,
                                p.Tip,
                                p.Order,
                                p.Transaction.Location.ID,
                                p.Transaction.Register.ID,
                                p.Transaction.Employee.ID,
                                (long) p.Transaction.Type,
                                p.Transaction.BusinessDayKey,
                                p.Transaction.BusinessTimeKey,
                                p.Transaction.BusinessTimeExtKey
                            );
                        });

                        result = new SqlParameter[]
                        {
                            new SqlParameter
                            {
                                ParameterName = $"@ProcessID",
                                SqlDbType = SqlDbType.BigInt,
                                Value = processID
                            },
                            new SqlParameter
                            {
                                ParameterName = $"@TransactionPayments",
                                SqlDbType = SqlDbType.Structured,
                                TypeName = $"[Parser].[TransactionPayments_v2]",
                                Value = table
                            }
                        };
                        break;
                    }

                // Actions recorded on a transaction. The action's own ID fills ActionID, while the
                // employee, register, location and type come from the owning transaction. Count
                // and Order go into short columns, so values outside the short range fail when the
                // row is added.
                case IEnumerable<TransactionAction> transactionActions:
                    {
                        var table = new DataTable
                        {
                            Columns =
                            {
                                new DataColumn("TransactionID", typeof(long)),
                                new DataColumn("ActionID", typeof(long)),
                                new DataColumn("EmployeeID", typeof(long)),
                                new DataColumn("RegisterID", typeof(long)),
                                new DataColumn("LocationID", typeof(long)),
                                new DataColumn("TypeID", typeof(long)),
                                new DataColumn("Count", typeof(short)),
                                new DataColumn("Order", typeof(short)),
                                new DataColumn("Description", typeof(string)),
                                new DataColumn("Value", typeof(string)),
                                new DataColumn("ValueID", typeof(long)),
                                new DataColumn("Duration", typeof(int)),
                                new DataColumn("BusinessDayKey", typeof(int)),
                                new DataColumn("BusinessTimeKey", typeof(short)),
                                new DataColumn("BusinessTimeExtKey", typeof(short)),
                                new DataColumn("ActionDateTime", typeof(DateTime)),
                                new DataColumn("VideoDateTime", typeof(DateTime)),
                            }
                        };

                        transactionActions.ForEach(a =>
                        {
                            // Description and Value are strings, and ValueID and Duration are sent
                            // as they are. ActionDateTime and VideoDateTime come from the action,
                            // not from the transaction.
                            table.Rows.Add(
                                a.Transaction.ID,
                                a.ID,
                                a.Transaction.Employee.ID,
                                a.Transaction.Register.ID,
                                a.Transaction.Location.ID,
                                (long) a.Transaction.Type,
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
                                a.VideoDateTime
                            );
                        });

                        result = new SqlParameter[]
                        {
                            new SqlParameter
                            {
                                ParameterName = $"@ProcessID",
                                SqlDbType = SqlDbType.BigInt,
                                Value = processID
                            },
                            new SqlParameter
                            {
                                ParameterName = $"@TransactionActions",
                                SqlDbType = SqlDbType.Structured,
                                TypeName = $"[Parser].[TransactionActions]",
                                Value = table
                            }
                        };
                        break;
                    }

                #endregion

                #region Location Programming

                // Location assignments are plain pairs of IDs. These objects expose ProductID and
                // LocationID directly, so no navigation objects need to be loaded.
                case IEnumerable<LocationProduct> locationProducts:
                {
                    var table = new DataTable
                    {
                        Columns =
                        {
                            new DataColumn("ProductID", typeof(long)), new DataColumn("LocationID", typeof(long)),
                        }
                    };

                    // Each LocationProduct becomes one row of product ID and location ID in that
                    // column order.
                    locationProducts.ForEach(lp => { table.Rows.Add(lp.ProductID, lp.LocationID); });

                    result = new SqlParameter[]
                    {
                        new SqlParameter
                        {
                            ParameterName = "@ProcessID",
                            SqlDbType = SqlDbType.BigInt,
                            Value = processID
                        },
                        new SqlParameter
                        {
                            ParameterName = $"@LocationProducts",
                            SqlDbType = SqlDbType.Structured,
                            TypeName = $"[Parser].[LocationProducts]",
                            Value = table
                        }
                    };
                    break;
                }

                // Discount assignments use the same two-column pair shape, with the discount ID
                // first.
                case IEnumerable<LocationDiscount> locationDiscounts:
                {
                    var table = new DataTable
                    {
                        Columns =
                        {
                            new DataColumn("DiscountID", typeof(long)), new DataColumn("LocationID", typeof(long)),
                        }
                    };

                    locationDiscounts.ForEach(ld => { table.Rows.Add(ld.DiscountID, ld.LocationID); });

                    result = new SqlParameter[]
                    {
                        new SqlParameter
                        {
                            ParameterName = "@ProcessID",
                            SqlDbType = SqlDbType.BigInt,
                            Value = processID
                        },
                        new SqlParameter
                        {
                            ParameterName = $"@LocationDiscounts",
                            SqlDbType = SqlDbType.Structured,
                            TypeName = $"[Parser].[LocationDiscounts]",
                            Value = table
                        }
                    };
                    break;
                }

                // Payment assignments follow the same pattern, with the payment ID first and the
                // location second.
                case IEnumerable<LocationPayment> locationPayments:
                {
                    var table = new DataTable
                    {
                        Columns =
                        {
                            new DataColumn("PaymentID", typeof(long)), new DataColumn("LocationID", typeof(long)),
                        }
                    };

                    locationPayments.ForEach(lp => { table.Rows.Add(lp.PaymentID, lp.LocationID); });

                    result = new SqlParameter[]
                    {
                        new SqlParameter
                        {
                            ParameterName = "@ProcessID",
                            SqlDbType = SqlDbType.BigInt,
                            Value = processID
                        },
                        new SqlParameter
                        {
                            ParameterName = $"@LocationPayments",
                            SqlDbType = SqlDbType.Structured,
                            TypeName = $"[Parser].[LocationPayments]",
                            Value = table
                        }
                    };
                    break;
                }

                #endregion

                #region Lists

                // Variance does not apply to value types, so only a list whose elements are
                // exactly long matches this case. For example, a List<int> of IDs does not match
                // and falls through to the default throw.
                case IEnumerable<long> keysList:
                {
                    var table = new DataTable
                    {
                        Columns =
                        {
                            new DataColumn("ID", typeof(long))
                        }
                    };

                    keysList.ForEach(i =>
                    {
                        table.Rows.Add(i);
                    });

                    // Unlike every other case in this method, the keys case returns only @Keys,
                    // with no @ProcessID.
                    result = new SqlParameter[]
                    {
                        new SqlParameter
                        {
                            ParameterName = $"@Keys",
                            SqlDbType = SqlDbType.Structured,
                            TypeName = $"[Parser].[Keys]",
                            Value = table
                        }
                    };
                    break;
                }

                #endregion

                // Time-clock rows take the employee and register from navigation objects.
                // LocalTime fills the column named Time, followed by the clock-in and clock-out
                // values, a description and the business day.
                case IEnumerable<TimeClock> clocks:
                {
                    var table = new DataTable
                    {
                        Columns =
                        {
                            new DataColumn("EmployeeID", typeof(long)),
                            new DataColumn("RegisterID", typeof(long)), 
                            new DataColumn("Time", typeof(DateTime)), 
                            new DataColumn("ClockIn", typeof(DateTime)), 
                            new DataColumn("ClockOut", typeof(DateTime)), 
                            new DataColumn("Description", typeof(string)),
                            new DataColumn("BusinessDayKey", typeof(int)),
                        }
                    };

                    // c.Employee and c.Register must be non-null. The seven values are added in
                    // the declared column order.
                    clocks.ForEach(c => { table.Rows.Add(c.Employee.ID, c.Register.ID, c.LocalTime, c.ClockIn, c.ClockOut, c.Description, c.BusinessDayKey); });

                    result = new SqlParameter[]
                    {
                        new SqlParameter
                        {
                            ParameterName = $"@ProcessID",
                            SqlDbType = SqlDbType.BigInt,
                            Value = processID
                        },
                        new SqlParameter
                        {
                            ParameterName = $"@Timeclocks",
                            SqlDbType = SqlDbType.Structured,
                            TypeName = $"[Parser].[Timeclocks]",
                            Value = table
                        }
                    };
                    break;
                }

                // Employee events go to [Parser].[EmployeeEvents]. The optional time-clock link is
                // placed in EmployeeAttendanceID, and NumberRaw fills the string Number column.
                case IEnumerable<EmployeeEvent> employeeEvents:
                {
                    var table = new DataTable
                    {
                        Columns =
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
                            new DataColumn("Number", typeof(string)),
                        }
                    };

                    employeeEvents.ForEach(e =>
                    {
                        // The time-clock expression gives null both when there is no TimeClock and
                        // when its ID is 0. A missing clock makes the comparison null == 0, which
                        // is false, and then yields TimeClock?.ID, which is null. A clock with ID
                        // 0 yields null, and a clock with ID 57 yields 57.
                        table.Rows.Add(
                            e.BusinessDayKey,
                            e.Register.ID, 
                            e.Employee.ID, 
                            e.TimeClock?.ID == 0 ? null : e.TimeClock?.ID, 
                            e.Description,
                            e.MatchingKey,
                            (long)e.Type,
                            e.Date,
                            e.VideoDateTime,
                            e.NumberRaw);
                    });

                    result = new SqlParameter[]
                    {
                        new SqlParameter
                        {
                            ParameterName = $"@ProcessID",
                            SqlDbType = SqlDbType.BigInt,
                            Value = processID
                        },
                        new SqlParameter
                        {
                            ParameterName = $"@EmployeeEvents",
                            SqlDbType = SqlDbType.Structured,
                            TypeName = $"[Parser].[EmployeeEvents]",
                            Value = table
                        }
                    };
                    break;
                }

                // Cash operations are sent under @CashOperations with TypeName
                // [Parser].[Cashdrops]. Each row carries the identity, location, register,
                // employee, type, date, business keys, number, net amount, unique key and video
                // time.
                case IEnumerable<CashOperation> cashdrops:
                {
                    var table = new DataTable
                    {
                        Columns =
                        {
                            new DataColumn("ID", typeof(long)),
                            new DataColumn("LocationID", typeof(long)), 
                            new DataColumn("RegisterID", typeof(long)), 
                            new DataColumn("EmployeeID", typeof(long)), 
                            new DataColumn("TypeID", typeof(long)),
                            new DataColumn("Date", typeof(DateTime)),
                            new DataColumn("BusinessDayKey", typeof(int)),
                            new DataColumn("BusinessTimeKey", typeof(short)),
                            new DataColumn("BusinessTimeExtKey", typeof(short)),
                            new DataColumn("Number", typeof(string)),
                            new DataColumn("Net", typeof(decimal)),
                            new DataColumn("UniqueKey", typeof(long)),
                            new DataColumn("VideoDateTime", typeof(DateTime)),
                        }
                    };

                    // Number is turned into a string for the string Number column, and Type is
                    // cast to long for TypeID.
                    foreach (CashOperation e in cashdrops)
                    {
                        table.Rows.Add(
                            e.ID, 
                            e.Location.ID, 
                            e.Register.ID, 
                            e.Employee.ID, 
                            (long) e.Type,
                            e.TransactionDate, 
                            e.BusinessDayKey, 
                            e.BusinessTimeKey, 
                            e.BusinessTimeExtKey, 
                            e.Number.ToString(),
                            e.Net,
                            e.UniqueKey,
                            e.VideoDateTime);
                    };

                    result = new SqlParameter[]
                    {
                        new SqlParameter
                        {
                            ParameterName = $"@ProcessID",
                            SqlDbType = SqlDbType.BigInt,
                            Value = processID
                        },
                        new SqlParameter
                        {
                            ParameterName = $"@CashOperations",
                            SqlDbType = SqlDbType.Structured,
                            TypeName = $"[Parser].[Cashdrops]",
                            Value = table
                        }
                    };
                    break;
                }

                #region Reports
            
                // Register reports allow several links to be missing: ReportType, Employee and
                // Manager are read through ?., so a missing one leaves its column as DBNull.
                // Location and Register are required.
                case IEnumerable<Report> reports:
                {
                    var table = new DataTable
                    {
                        Columns =
                        {
                            new DataColumn("BusinessDayKey", typeof(int)),
                            new DataColumn("ReportID", typeof(long)),
                            new DataColumn("LocationID", typeof(long)), 
                            new DataColumn("RegisterID", typeof(long)), 
                            new DataColumn("ReportTypeID", typeof(long)),
                            new DataColumn("Date", typeof(DateTime)),
                            new DataColumn("BusinessTimeKey", typeof(short)),
                            new DataColumn("BusinessTimeKeyExt", typeof(short)),
                            new DataColumn("Key", typeof(string)),
                            new DataColumn("Description", typeof(string)),
                            new DataColumn("Number", typeof(long)),
                            new DataColumn("EmployeeID", typeof(long)),
                            new DataColumn("ManagerID", typeof(long)),
                            new DataColumn("OriginalID", typeof(long)),
                            new DataColumn("VideoDateTime", typeof(DateTime))
                        }
                    };

                    // The values bind by position, so BusinessTimeExtKey fills the column declared
                    // as BusinessTimeKeyExt. NumberRaw is placed in a long column and must convert
                    // to long when the row is added.
                    foreach (var report in reports)
                        table.Rows.Add(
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
                        );

                    result = new SqlParameter[]
                    {
                        new SqlParameter
                        {
                            ParameterName = $"@ProcessID",
                            SqlDbType = SqlDbType.BigInt,
                            Value = processID
                        },
                        new SqlParameter
                        {
                            ParameterName = $"@Reports",
                            SqlDbType = SqlDbType.Structured,
                            TypeName = $"[Parser].[RegisterReports]",
                            Value = table
                        }
                    };
                    break;
                }

                // Report types carry no ID. A row is only the type's name and the RegisterModelID
                // it belongs to.
                case IEnumerable<ReportType> reportTypes:
                {
                    var table = new DataTable
                    {
                        Columns =
                        {
                            new DataColumn("Name", typeof(string)),
                            new DataColumn("RegisterModelID", typeof(long))
                        }
                    };

                    // RegisterModelID is read directly from the report type rather than through a
                    // model object.
                    foreach (var reportType in reportTypes)
                        table.Rows.Add(reportType.Name, reportType.RegisterModelID);

                    result = new SqlParameter[]
                    {
                        new SqlParameter
                        {
                            ParameterName = $"@ProcessID",
                            SqlDbType = SqlDbType.BigInt,
                            Value = processID
                        },
                        new SqlParameter
                        {
                            ParameterName = $"@ReportTypes",
                            SqlDbType = SqlDbType.Structured,
                            TypeName = $"[Parser].[RegisterReportTypes]",
                            Value = table
                        }
                    };
                    break;
                }

                #endregion

                // The message names T, the static element type, not the list's runtime type. A
                // call with a List<string> reports "Unknown type: System.String.", and a null list
                // of controllers reports the Controller type.
                default:
                    throw new NotSupportedException($"Unknown type: {typeof(T)}.");
            }

            // Reached only after a case has assigned result, so the returned array is never null.
            return result;
        }

        internal static SqlParameter[] PrepareCache<T>(long processID, IEnumerable<T> list, bool isDeleted = false)
        {
            SqlParameter[] result = null;

            // The same first-match rules as in Prepare apply here. A null list or an unsupported
            // element type reaches the default case.
            switch (list)
            {
                #region Transaction Definitions
                // Transaction definitions record, for each transaction, its ID, business day,
                // whether it IsNew, and the process that created the row.
                case IEnumerable<Transaction> transactions:
                {
                    var table = new DataTable
                    {
                        Columns =
                        {
                            new DataColumn("TransactionID", typeof(long)),
                            new DataColumn("BusinessDayKey", typeof(int)),
                            new DataColumn("IsNew", typeof(bool)),
                            new DataColumn("CreatedBy", typeof(long))
                        }
                    };

                    foreach (var transaction in transactions)
                    {
                        // processID repeats in every row as CreatedBy. Two rows written by process
                        // 7 both carry 7 in that column.
                        table.Rows.Add(
                            transaction.ID,
                            transaction.BusinessDayKey,
                            transaction.IsNew,
                            processID
                        );
                    }

                    // Cache cases return a single structured parameter. The process identity
                    // travels inside the table, so no separate @ProcessID is added.
                    result = new SqlParameter[]
                    {
                        new SqlParameter
                        {
                            ParameterName = $"@TransactionDefinitions",
                            SqlDbType = SqlDbType.Structured,
                            TypeName = $"[ParserCache].[TransactionDefinitions]",
                            Value = table
                        }
                    };
                    break;
                }
                #endregion

                #region Transaction Items
                // Product lines for the cache repeat the columns of the Parser case and add
                // IsCorrected, TransactionDefinitionID and CreatedBy. The shared columns keep the
                // same order, so those rows line up in both table types.
                case IEnumerable<ProductItem> productItems:
                {
                    var table = new DataTable
                    {
                        Columns =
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
                            new DataColumn("BusinessTimeKey", typeof(short)),
                            new DataColumn("BusinessTimeExtKey", typeof(short)),
                            new DataColumn("ParentID", typeof(long)),
                            new DataColumn("IsCorrected", typeof(bool)),
                            new DataColumn("CorrectionTypeID", typeof(long)),
                            new DataColumn("TransactionDefinitionID", typeof(long)),
                            new DataColumn("CreatedBy", typeof(long))
                        }
                    };

                    productItems.ForEach(p =>
                    {
                        // isDeleted is the same for every row of one call. A call with isDeleted
                        // true marks all these lines as corrected. DefinitionID is read from the
                        // owning transaction.
                        table.Rows.Add(
                            p.Transaction.ID,
                            p.Product.ID,
                            p.Amount,
                            p.Price,
                            p.Quantity,
                            p.Order,
                            p.Transaction.Location.ID,
                            p.Transaction.Register.ID,
                            p.Transaction.Employee.ID,
                            (long) p.Transaction.Type,
                            p.Transaction.BusinessDayKey,
                            p.Transaction.BusinessTimeKey,
                            p.Transaction.BusinessTimeExtKey,
                            p.Parent?.ID,
                            isDeleted,
                            (long) p.CorrectionType,
                            p.Transaction.DefinitionID,
                            processID
                        );
                    });

                    result = new SqlParameter[]
                    {
                        new SqlParameter
                        {
                            ParameterName = $"@TransactionProducts",
                            SqlDbType = SqlDbType.Structured,
                            TypeName = $"[ParserCache].[TransactionProducts]",
                            Value = table
                        }
                    };
                    break;
                }

                // Discount lines for the cache have IsCorrected but no correction type column,
                // mirroring the Parser discount case.
                case IEnumerable<DiscountItem> discountItems:
                {
                    var table = new DataTable
                    {
                        Columns =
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
                            new DataColumn("BusinessTimeKey", typeof(short)),
                            new DataColumn("BusinessTimeExtKey", typeof(short)),
                            new DataColumn("ParentID", typeof(long)),
                            new DataColumn("IsCorrected", typeof(bool)),
                            new DataColumn("TransactionDefinitionID", typeof(long)),
                            new DataColumn("CreatedBy", typeof(long))
                        }
                    };

                    discountItems.ForEach(d =>
                    {
                        // This row follows the column order above: repeated transaction fields,
                        // then parent, isDeleted, definition and creator.
                        table.Rows.Add(
                            d.Transaction.ID,
                            d.Discount.ID,
                            d.Amount,
                            d.Quantity,
                            d.Order,
                            d.Transaction.Location.ID,
                            d.Transaction.Register.ID,
                            d.Transaction.Employee.ID,
                            (long) d.Transaction.Type,
                            d.Transaction.BusinessDayKey,
                            d.Transaction.BusinessTimeKey,
                            d.Transaction.BusinessTimeExtKey,
                            d.Parent?.ID,
                            isDeleted,
                            d.Transaction.DefinitionID,
                            processID
                        );
                    });

                    result = new SqlParameter[]
                    {
                        new SqlParameter
                        {
                            ParameterName = $"@TransactionDiscounts",
                            SqlDbType = SqlDbType.Structured,
                            TypeName = $"[ParserCache].[TransactionDiscounts]",
                            Value = table
                        }
                    };
                    break;
                }

                // Tax lines for the cache take no isDeleted value. The extra columns are only
                // TransactionDefinitionID and CreatedBy.
                case IEnumerable<TaxItem> taxItems:
                {
                    var table = new DataTable
                    {
                        Columns =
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
                            new DataColumn("BusinessTimeKey", typeof(short)),
                            new DataColumn("BusinessTimeExtKey", typeof(short)),
                            new DataColumn("TransactionDefinitionID", typeof(long)),
                            new DataColumn("CreatedBy", typeof(long))
                        }
                    };

                    taxItems.ForEach(p =>
                    {
                        // The last two values are the transaction's DefinitionID and the calling
                        // processID.
                        table.Rows.Add(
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
                            p.Transaction.BusinessTimeExtKey,
                            p.Transaction.DefinitionID,
                            processID);
                    });

                    result = new SqlParameter[]
                    {
                        new SqlParameter
                        {
                            ParameterName = $"@TransactionTaxes",
                            SqlDbType = SqlDbType.Structured,
                            TypeName = $"[ParserCache].[TransactionTaxes]",
                            Value = table
                        }
                    };
                    break;
                }

                // Payment lines for the cache add IsCorrected after the business time keys,
                // followed by the definition and the creator.
                case IEnumerable<PaymentItem> paymentItems:
                {
                    var table = new DataTable
                    {
                        Columns =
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
                            new DataColumn("BusinessTimeKey", typeof(short)),
                            new DataColumn("BusinessTimeExtKey", typeof(short)),
                            new DataColumn("IsCorrected", typeof(bool)),
                            new DataColumn("TransactionDefinitionID", typeof(long)),
                            new DataColumn("CreatedBy", typeof(long))
                        }
                    };

                    paymentItems.ForEach(p =>
                    {
                        table.Rows.Add(
                            p.Transaction.ID,
                            p.Payment.ID,
                            p.Amount,
                            p.Change,
                            p.Tip,
                            p.Order,
                            p.Transaction.Location.ID,
                            p.Transaction.Register.ID,
                            p.Transaction.Employee.ID,
                            (long) p.Transaction.Type,
                            p.Transaction.BusinessDayKey,
                            p.Transaction.BusinessTimeKey,
                            p.Transaction.BusinessTimeExtKey,
                            isDeleted,
                            p.Transaction.DefinitionID,
                            processID
                        );
                    });

                    result = new SqlParameter[]
                    {
                        new SqlParameter
                        {
                            ParameterName = $"@TransactionPayments",
                            SqlDbType = SqlDbType.Structured,
                            TypeName = $"[ParserCache].[TransactionPayments]",
                            Value = table
                        }
                    };
                    break;
                }

                // Transaction actions for the cache carry no IsCorrected column, so isDeleted has
                // no effect on them. They extend the Parser action columns with
                // TransactionDefinitionID and CreatedBy.
                case IEnumerable<TransactionAction> transactionActions:
                {
                    var table = new DataTable
                    {
                        Columns =
                        {
                            new DataColumn("TransactionID", typeof(long)),
                            new DataColumn("ActionID", typeof(long)),
                            new DataColumn("EmployeeID", typeof(long)),
                            new DataColumn("RegisterID", typeof(long)),
                            new DataColumn("LocationID", typeof(long)),
                            new DataColumn("TypeID", typeof(long)),
                            new DataColumn("Count", typeof(short)),
                            new DataColumn("Order", typeof(short)),
                            new DataColumn("Description", typeof(string)),
                            new DataColumn("Value", typeof(string)),
                            new DataColumn("ValueID", typeof(long)),
                            new DataColumn("Duration", typeof(int)),
                            new DataColumn("BusinessDayKey", typeof(int)),
                            new DataColumn("BusinessTimeKey", typeof(short)),
                            new DataColumn("BusinessTimeExtKey", typeof(short)),
                            new DataColumn("ActionDateTime", typeof(DateTime)),
                            new DataColumn("VideoDateTime", typeof(DateTime)),
                            new DataColumn("TransactionDefinitionID", typeof(long)),
                            new DataColumn("CreatedBy", typeof(long))
                        }
                    };

                    transactionActions.ForEach(a =>
                    {
                        table.Rows.Add(
                            a.Transaction.ID,
                            a.ID,
                            a.Transaction.Employee.ID,
                            a.Transaction.Register.ID,
                            a.Transaction.Location.ID,
                            (long) a.Transaction.Type,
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
                            a.VideoDateTime,
                            a.Transaction.DefinitionID,
                            processID
                        );
                    });

                    result = new SqlParameter[]
                    {
                        new SqlParameter
                        {
                            ParameterName = $"@TransactionActions",
                            SqlDbType = SqlDbType.Structured,
                            TypeName = $"[ParserCache].[TransactionActions]",
                            Value = table
                        }
                    };
                    break;
                }
                #endregion

                // Same message format as in Prepare; an element type with no cache table type,
                // such as Receipt, throws here.
                default:
                    throw new NotSupportedException($"Unknown type: {typeof(T)}.");
            }

            return result;
        }

        #endregion

        #region Common

        /// <summary>
        /// The minimal set, used for procedures that take only the process identity.
        /// </summary>
        internal static SqlParameter[] ProcessID(long processID)
        {
            return new SqlParameter[]
            {
                new SqlParameter
                {
                    ParameterName = $"@ProcessID",
                    SqlDbType = SqlDbType.BigInt,
                    Value = processID
                }
            };
        }

        /// <summary>
        /// Sends the correction totals of each transaction to [Parser].[TransactionProperties].
        /// Unlike the transaction case in Prepare, no value is replaced by NULL here, so zero
        /// quantities and amounts arrive as zero. The quantities go into double columns and the
        /// amounts into decimal columns.
        /// </summary>
        internal static SqlParameter[] PrepareProperties(long processID, IEnumerable<Transaction> list)
        {
            var table = new DataTable
            {
                Columns =
                {
                    new DataColumn("TransactionID", typeof(long)),
                    new DataColumn("BusinessDayKey", typeof(int)),
                    new DataColumn("BusinessTimeKey", typeof(short)),
                    new DataColumn("BusinessTimeExtKey", typeof(short)),
                    new DataColumn("CanceledOrVoidedItemsQuantity", typeof(double)),
                    new DataColumn("CanceledOrVoidedItemsAmount", typeof(decimal)),
                    new DataColumn("CanceledItemsQuantity", typeof(double)),
                    new DataColumn("CanceledItemsAmount", typeof(decimal)),
                    new DataColumn("VoidedItemsQuantity", typeof(double)),
                    new DataColumn("VoidedItemsAmount", typeof(decimal)),
                    new DataColumn("CorrectedDiscountsQuantity", typeof(double)),
                    new DataColumn("CorrectedDiscountsAmount", typeof(decimal))
                }
            };

            foreach (var transaction in list)
            {
                // Each transaction becomes one row. Its identity and business time keys are
                // followed by the cancelled-or-voided, cancelled, voided and corrected-discount
                // quantity and amount pairs, in that order.
                table.Rows.Add(transaction.ID, 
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
                    transaction.CorrectedDiscountsAmount);
            }

            return new SqlParameter[]
            {
                new SqlParameter
                {
                    ParameterName = $"@ProcessID",
                    SqlDbType = SqlDbType.BigInt,
                    Value = processID
                },
                new SqlParameter
                {
                    ParameterName = $"@TransactionProperties",
                    SqlDbType = SqlDbType.Structured,
                    TypeName = $"[Parser].[TransactionProperties]",
                    Value = table
                }
            };
        }

        /// <summary>
        /// Links raw incoming messages to the objects parsed from them. Each row names the source
        /// row and table, the resulting object and table, the parser that produced it, and the
        /// message's creation time.
        /// </summary>
        internal static SqlParameter[] PrepareReferences(long processId, IEnumerable<MessageReference> references)
        {
            var table = new DataTable
            {
                Columns =
                {
                    new DataColumn("RawDataID", typeof(long)),
                    new DataColumn("RawDataTable", typeof(string)),
                    new DataColumn("ObjectID", typeof(long)),
                    new DataColumn("BusinessDayKey", typeof(int)),
                    new DataColumn("LocationID", typeof(long)),
                    new DataColumn("ObjectTable", typeof(string)),
                    new DataColumn("ParserType", typeof(string)),
                    new DataColumn("RawDataCreatedOn", typeof(DateTime))
                }
            };

            foreach (var reference in references)
            {
                // MessageId fills RawDataID, and InTableName and OutTableName fill the source and
                // target table names. DbParserObject and its Location must be non-null, since the
                // object ID, BusinessDayKey and LocationID are read from them.
                table.Rows.Add(reference.MessageId, 
                    reference.InTableName,
                    reference.DbParserObject.ID,
                    reference.DbParserObject.BusinessDayKey,
                    reference.DbParserObject.Location.ID, 
                    reference.OutTableName,
                    reference.ParserType,
                    reference.MessageCreatedOn);
            }

            return new SqlParameter[]
            {
                new SqlParameter
                {
                    ParameterName = $"@ProcessID",
                    SqlDbType = SqlDbType.BigInt,
                    Value = processId
                },
                new SqlParameter
                {
                    ParameterName = $"@MessageReferences",
                    SqlDbType = SqlDbType.Structured,
                    TypeName = $"[Parser].[MessageReferences]",
                    Value = table
                }
            };
        }

        /// <summary>
        /// Chooses between two parameter sets based on the identification text.
        /// </summary>
        internal static SqlParameter[] Params(long processID, int rows, string identification)
        {
            // A null or empty identification gives @ProcessID and @Rows. Any other text, such as
            // "abc", gives @IdentificationPattern, @ProcessID and @Rows, with the text passed as
            // it stands.
            if (string.IsNullOrEmpty(identification)) return Rows(processID, rows);
            return ZensaLixTransactions(processID, rows, identification);
        }

        /// <summary>
        /// The two scalars bound together are the process identity and a row count as int.
        /// </summary>
        internal static SqlParameter[] Rows(long processID, int rows)
        {
            return new[]
            {
                new SqlParameter
                {
                    ParameterName = $"@ProcessID",
                    SqlDbType = SqlDbType.BigInt,
                    Value = processID
                },
                new SqlParameter
                {
                    ParameterName = $"@Rows",
                    SqlDbType = SqlDbType.Int,
                    Value = rows
                }
            };
        }

        internal static SqlParameter[] ParserType(long processID, ParserType parser)
        {
            // Enum.GetName returns the member's name, so a member named Alpha gives "Alpha". It
            // returns null for a value that is not a defined member. The name is sent as varchar
            // with Size 50, and longer text is cut to that size.
            var parserName = Enum.GetName(typeof(ParserType), parser);
            
            return new[]
            {
                new SqlParameter
                {
                    ParameterName = $"@ParserName",
                    SqlDbType = SqlDbType.VarChar,
                    Size = 50,
                    Value = parserName
                }
            };
        }

        internal static SqlParameter[] ID(long processID, long id)
        {
            return new[]
            {
                new SqlParameter
                {
                    ParameterName = $"@ID",
                    SqlDbType = SqlDbType.BigInt,
                    Value = id
                }
            };
        }

        /// <summary>
        /// The argument order here is id, status, process, unlike the process-first order used
        /// elsewhere. The status enum is sent as its int value, so a member with underlying value 3
        /// is sent as 3.
        /// </summary>
        internal static SqlParameter[] MessageStatus(long id, MessageStatus messageStatus, long processID)
        {
            return new[]
            {
                new SqlParameter
                {
                    ParameterName = $"@ID",
                    SqlDbType = SqlDbType.BigInt,
                    Value = id
                },

                new SqlParameter
                {
                    ParameterName = $"@Status",
                    SqlDbType = SqlDbType.Int,
                    Value = (int) messageStatus
                },

                new SqlParameter
                {
                    ParameterName = $"@ProcessID",
                    SqlDbType = SqlDbType.BigInt,
                    Value = processID
                }
            };
        }

        /// <summary>
        /// SqlDbType.DateTime cannot hold DateTime.MinValue or other values before its range
        /// starts, so such a lastActionDate fails when the command runs rather than here.
        /// </summary>
        internal static SqlParameter[] ReceiveMessages(long processID, DateTime lastActionDate)
        {
            return new[]
            {
                new SqlParameter
                {
                    ParameterName = $"@ProcessID",
                    SqlDbType = SqlDbType.BigInt,
                    Value = processID
                },

                new SqlParameter
                {
                    ParameterName = $"@LastActionDate",
                    SqlDbType = SqlDbType.DateTime,
                    Value = lastActionDate
                }
            };
        }

        /// <summary>
        /// Pairs the process with an hour count as int; this method does not itself limit the
        /// count's sign or size.
        /// </summary>
        internal static SqlParameter[] ReceiveHistoricalMessagesNoGnd(long processID, int pastHours)
        {
            return new[]
            {
                new SqlParameter
                {
                    ParameterName = $"@ProcessID",
                    SqlDbType = SqlDbType.BigInt,
                    Value = processID
                },

                new SqlParameter
                {
                    ParameterName = $"@PastHours",
                    SqlDbType = SqlDbType.Int,
                    Value = pastHours
                }
            };
        }

        /// <summary>
        /// Pattern, process and row count, in that order. The pattern is varchar(50), so longer
        /// text is cut to 50 characters when sent.
        /// </summary>
        internal static SqlParameter[] ZensaLixTransactions(long processID, int rows, string identification)
        {
            return new SqlParameter[]
            {
                new SqlParameter
                {
                    ParameterName = $"@IdentificationPattern",
                    SqlDbType = SqlDbType.VarChar,
                    Size = 50,
                    Value = identification
                },
                
                new SqlParameter
                {
                    ParameterName = $"@ProcessID",
                    SqlDbType = SqlDbType.BigInt,
                    Value = processID
                },

                new SqlParameter
                {
                    ParameterName = $"@Rows",
                    SqlDbType = SqlDbType.Int,
                    Value = rows
                }
            };
        }

        /// <summary>
        /// Builds a LIKE-style prefix pattern by appending ":%". An input of "north" is sent as
        /// "north:%", and a null input becomes ":%", because string concatenation treats null as
        /// empty. The input plus the two added characters must fit within the 50-character size.
        /// </summary>
        internal static SqlParameter[] LocationIdentificationPattern(string identificationPattern, ParserType parserType)
        {
            var parserName = Enum.GetName(typeof(ParserType), parserType);
            return new SqlParameter[]
            {
                new SqlParameter
                {
                    // Because of the appended two characters, inputs longer than 48 characters are
                    // cut when sent.
                    ParameterName = $"@IdentificationPattern",
                    SqlDbType = SqlDbType.VarChar,
                    Size = 50,
                    Value = identificationPattern + ":%"
                },

                new SqlParameter
                {
                    ParameterName = $"@ParserName",
                    SqlDbType = SqlDbType.VarChar,
                    Size = 50,
                    Value = parserName
                }
            };
        }

        /// <summary>
        /// Produces the same two parameters as LocationIdentificationPattern, with the same ":%"
        /// suffix. Only the argument order of the method differs.
        /// </summary>
        internal static SqlParameter[] ZensaLixRegisters(ParserType parserType, string identificationPattern)
        {
            var parserName = Enum.GetName(typeof(ParserType), parserType);
            return new SqlParameter[]
            {
                new SqlParameter
                {
                    ParameterName = $"@IdentificationPattern",
                    SqlDbType = SqlDbType.VarChar,
                    Size = 50,
                    Value = identificationPattern + ":%"
                },

                new SqlParameter
                {
                    ParameterName = $"@ParserName",
                    SqlDbType = SqlDbType.VarChar,
                    Size = 50,
                    Value = parserName
                }
            };
        }

        internal static SqlParameter[] Ids(long processID, IEnumerable<long> misssingLocationsIDs)
        {
            var table = new DataTable
            {
                Columns =
                {
                    new DataColumn("ID", typeof(long))
                }
            };

            // Each ID becomes one single-column row; an empty list gives a table with no rows.
            misssingLocationsIDs.ForEach(t => { table.Rows.Add(t); });

            return new SqlParameter[]
            {
                new SqlParameter
                {
                    ParameterName = $"@ProcessID",
                    SqlDbType = SqlDbType.BigInt,
                    Value = processID
                },

                new SqlParameter
                {
                    ParameterName = $"@Keys",
                    SqlDbType = SqlDbType.Structured,
                    TypeName = $"[Parser].[Keys]",
                    Value = table
                }
            };
        }

        /// <summary>
        /// Wraps one location ID in a single-row table of [Parser].[ServiceVersions]. The value is
        /// therefore sent as a table-valued parameter, not as a scalar.
        /// </summary>
        internal static SqlParameter[] ServiceVersions(long locationID)
        {
            var table = new DataTable
            {
                Columns =
                {
                    new DataColumn("locationID", typeof(long))
                }
            };
            
            // Exactly one row is added, so the server always receives a table with a single
            // location.
            table.Rows.Add(locationID);

            return new SqlParameter[]
            {
                new SqlParameter
                {
                    ParameterName = $"@locationID",
                    SqlDbType = SqlDbType.Structured,
                    TypeName = $"[Parser].[ServiceVersions]",
                    Value = table
                }
            };
        }

        #endregion

        /// <summary>
        /// Parameter sets for a service registering itself, identifying itself, signing off and
        /// sending heartbeats.
        /// </summary>
        internal static class REGISTRATION
        {
            internal static SqlParameter[] GET_SERVICE_ID(long processID, string name, string version)
            {
                return new SqlParameter[]
                {
                    new SqlParameter
                    {
                        ParameterName = $"@ProcessID",
                        SqlDbType = SqlDbType.BigInt,
                        Value = processID
                    },

                    new SqlParameter
                    {
                        ParameterName = $"@Name",
                        SqlDbType = SqlDbType.NVarChar,
                        Size = 255,
                        Value = name
                    },

                    new SqlParameter
                    {
                        ParameterName = $"@Version",
                        SqlDbType = SqlDbType.NVarChar,
                        Size = 255,
                        Value = version
                    },

                    //OUTPUT
                    new SqlParameter
                    {
                        ParameterName = $"@ServiceID",
                        SqlDbType = SqlDbType.BigInt,
                        Direction = ParameterDirection.Output
                    }
                };
            }

            internal static SqlParameter[] REGISTER(long processID, long serviceID, string supportedType,
                string supportedMessages, string addressIP, int timerInterval)
            {
                return new SqlParameter[]
                {
                    new SqlParameter
                    {
                        ParameterName = $"@ProcessID",
                        SqlDbType = SqlDbType.BigInt,
                        Value = processID
                    },

                    new SqlParameter
                    {
                        ParameterName = $"@ServiceID",
                        SqlDbType = SqlDbType.BigInt,
                        Value = serviceID
                    },

                    new SqlParameter
                    {
                        ParameterName = $"@SourceIP",
                        SqlDbType = SqlDbType.NVarChar,
                        Size = 255,
                        Value = addressIP
                    },

                    new SqlParameter
                    {
                        ParameterName = $"@SupportedType",
                        SqlDbType = SqlDbType.NVarChar,
                        Size = 1024,
                        Value = supportedType
                    },

                    new SqlParameter
                    {
                        ParameterName = $"@SupportedMessages",
                        SqlDbType = SqlDbType.NVarChar,
                        Size = 4000,
                        Value = supportedMessages
                    },

                    new SqlParameter
                    {
                        ParameterName = $"@TimeInterval",
                        SqlDbType = SqlDbType.Int,
                        Value = timerInterval
                    },

                    //OUTPUT
                    new SqlParameter
                    {
                        ParameterName = $"@RegisteredServiceID",
                        SqlDbType = SqlDbType.BigInt,
                        Direction = ParameterDirection.Output
                    }
                };
            }

            /// <summary>
            /// Sends the process and the service identity, with no output parameter.
            /// </summary>
            internal static SqlParameter[] UNREGISTER(long processID, long serviceID)
            {
                return new SqlParameter[]
                {
                    new SqlParameter
                    {
                        ParameterName = $"@ProcessID",
                        SqlDbType = SqlDbType.BigInt,
                        Value = processID
                    },

                    new SqlParameter
                    {
                        ParameterName = $"@ServiceID",
                        SqlDbType = SqlDbType.BigInt,
                        Value = serviceID
                    }
                };
            }

            /// <summary>
            /// Has the same two parameters as UNREGISTER; the two differ only in the procedure the
            /// caller pairs them with.
            /// </summary>
            internal static SqlParameter[] UPDATE_LAST_ACTIVE(long processID, long serviceID)
            {
                return new SqlParameter[]
                {
                    new SqlParameter
                    {
                        ParameterName = $"@ProcessID",
                        SqlDbType = SqlDbType.BigInt,
                        Value = processID
                    },

                    new SqlParameter
                    {
                        ParameterName = $"@ServiceID",
                        SqlDbType = SqlDbType.BigInt,
                        Value = serviceID
                    }
                };
            }
        }

        /// <summary>
        /// Parameter sets for looking up stored transactions.
        /// </summary>
        internal static class TRANSACTION
        {
            /// <summary>
            /// Selects one transaction by its stored ID together with the process identity.
            /// </summary>
            internal static SqlParameter[] Id(long processID, long transactionID)
            {
                return new[]
                {
                    new SqlParameter
                    {
                        ParameterName = $"@ProcessID",
                        SqlDbType = SqlDbType.BigInt,
                        Value = processID
                    },

                    new SqlParameter
                    {
                        ParameterName = $"@TransactionID",
                        SqlDbType = SqlDbType.BigInt,
                        Value = transactionID
                    }
                };
            }

            /// <summary>
            /// Selects a transaction by business day, location, register and original ID instead of
            /// by its stored ID. All four values plus the process are required bigint or int
            /// scalars.
            /// </summary>
            internal static SqlParameter[] READ_ONE(
                long processID, int businessDayKey, long locationID, long registerID, long originalID)
            {
                return new SqlParameter[]
                {
                    new SqlParameter
                    {
                        ParameterName = "@ProcessID",
                        SqlDbType = SqlDbType.BigInt,
                        Value = processID
                    },
                    new SqlParameter
                    {
                        ParameterName = "@BusinessDayKey",
                        SqlDbType = SqlDbType.Int,
                        Value = businessDayKey
                    },
                    new SqlParameter
                    {
                        ParameterName = "@LocationID",
                        SqlDbType = SqlDbType.BigInt,
                        Value = locationID
                    },
                    new SqlParameter
                    {
                        ParameterName = "@RegisterID",
                        SqlDbType = SqlDbType.BigInt,
                        Value = registerID
                    },
                    new SqlParameter
                    {
                        ParameterName = "@OriginalID",
                        SqlDbType = SqlDbType.BigInt,
                        Value = originalID
                    },
                };
            }

            /// <summary>
            /// Sends pairs of transaction ID and business day key as
            /// [Parser].[IDAndBusinessDayKey]. The day key is computed from BusinessDate here,
            /// rather than taken from the BusinessDayKey property used by the other methods.
            /// </summary>
            internal static SqlParameter[] Ids(long processID, IEnumerable<Transaction> transactions)
            {
                var table = new DataTable
                {
                    Columns =
                    {
                        new DataColumn("ID", typeof(long)),
                        new DataColumn("BusinessDayKey", typeof(int)),
                    }
                };

                transactions.ForEach(t =>
                {
                    // Formatting with "yyyyMMdd" gives eight digits, which Convert.ToInt32 turns
                    // into year*10000 + month*100 + day. This value fits easily within an int.
                    table.Rows.Add(t.ID, Convert.ToInt32(t.BusinessDate.ToString("yyyyMMdd")));
                });

                return new SqlParameter[]
                {
                    new SqlParameter
                    {
                        ParameterName = "@ProcessID",
                        SqlDbType = SqlDbType.BigInt,
                        Value = processID
                    },

                    new SqlParameter
                    {
                        ParameterName = $"@Keys",
                        SqlDbType = SqlDbType.Structured,
                        TypeName = $"[Parser].[IDAndBusinessDayKey]",
                        Value = table
                    }
                };
            }
        }

        /// <summary>
        /// Parameter sets for updating the status of incoming messages.
        /// </summary>
        internal static class MESSAGE
        {
            /// <summary>
            /// Sends each message's ID and its status enum as an int pair in [Parser].[Messages],
            /// so many messages are updated in one call.
            /// </summary>
            internal static SqlParameter[] Update(long processID, IEnumerable<Message> messages)
            {
                var table = new DataTable
                {
                    Columns =
                    {
                        new DataColumn("ID", typeof(long)),
                        new DataColumn("Status", typeof(int))
                    }
                };

                messages.ForEach(m =>
                {
                    table.Rows.Add(m.ID, (int) m.Status);
                });

                return new SqlParameter[]
                {
                    new SqlParameter
                    {
                        ParameterName = "@ProcessID",
                        SqlDbType = SqlDbType.BigInt,
                        Value = processID
                    },

                    new SqlParameter
                    {
                        ParameterName = $"@Messages",
                        SqlDbType = SqlDbType.Structured,
                        TypeName = $"[Parser].[Messages]",
                        Value = table
                    }
                };
            }

            internal static SqlParameter[] UpdateAsSent(long processID, long[] rawDataIDs)
            {
                var table = new DataTable
                {
                    Columns =
                    {
                        new DataColumn("ID", typeof(long))
                    }
                };

                rawDataIDs.ForEach(r => { table.Rows.Add(r); });

                return new SqlParameter[]
                {
                    new SqlParameter
                    {
                        ParameterName = "@ProcessID",
                        SqlDbType = SqlDbType.BigInt,
                        Value = processID
                    },

                    new SqlParameter
                    {
                        ParameterName = $"@Keys",
                        SqlDbType = SqlDbType.Structured,
                        TypeName = $"[Parser].[Keys]",
                        Value = table
                    }
                };
            }
        }

        /// <summary>
        /// Parameter sets for recording exceptions in the database.
        /// </summary>
        internal static class EXCEPTION
        {
            /// <summary>
            /// Records an exception with its Message, Source and StackTrace as varchar(8000).
            /// Longer text is cut to 8000 characters, and being non-Unicode, varchar stores
            /// characters outside its code page in altered form. StackTrace is null for an
            /// exception object that was never thrown.
            /// </summary>
            internal static SqlParameter[] Insert(long processID, long serviceID, long registeredServiceID,
                Exception exception)
            {
                return new[]
                {
                    new SqlParameter
                    {
                        ParameterName = $"@ProcessID",
                        SqlDbType = SqlDbType.BigInt,
                        Value = processID
                    },

                    new SqlParameter
                    {
                        ParameterName = $"@RegisteredServiceID",
                        SqlDbType = SqlDbType.BigInt,
                        Value = registeredServiceID
                    },

                    new SqlParameter
                    {
                        ParameterName = $"@Message",
                        SqlDbType = SqlDbType.VarChar,
                        Size = 8000,
                        Value = exception.Message
                    },

                    new SqlParameter
                    {
                        ParameterName = $"@Source",
                        SqlDbType = SqlDbType.VarChar,
                        Size = 8000,
                        Value = exception.Source
                    },

                    new SqlParameter
                    {
                        ParameterName = $"@StackTrace",
                        SqlDbType = SqlDbType.VarChar,
                        Size = 8000,
                        Value = exception.StackTrace
                    },
                };
            }

            /// <summary>
            /// Adds the context of the message being processed to the exception fields. The message
            /// type is sent as its enum name in varchar(50), followed by the message, location and
            /// device IDs and the Body, which is cut at 8000 characters.
            /// </summary>
            internal static SqlParameter[] Insert(long processID, long serviceID, long registeredServiceID,
                Exception exception, Message message)
            {
                return new[]
                {
                    new SqlParameter
                    {
                        ParameterName = $"@ProcessID",
                        SqlDbType = SqlDbType.BigInt,
                        Value = processID
                    },

                    new SqlParameter
                    {
                        ParameterName = $"@RegisteredServiceID",
                        SqlDbType = SqlDbType.BigInt,
                        Value = registeredServiceID
                    },

                    new SqlParameter
                    {
                        ParameterName = $"@Message",
                        SqlDbType = SqlDbType.VarChar,
                        Size = 8000,
                        Value = exception.Message
                    },

                    new SqlParameter
                    {
                        ParameterName = $"@Source",
                        SqlDbType = SqlDbType.VarChar,
                        Size = 8000,
                        Value = exception.Source
                    },

                    new SqlParameter
                    {
                        ParameterName = $"@StackTrace",
                        SqlDbType = SqlDbType.VarChar,
                        Size = 8000,
                        Value = exception.StackTrace
                    },

                    new SqlParameter
                    {
                        ParameterName = $"@MessageType",
                        SqlDbType = SqlDbType.VarChar,
                        Size = 50,
                        Value = Enum.GetName(typeof(MessageType), message.MessageType)
                    },

                    new SqlParameter
                    {
                        ParameterName = $"@MessageID",
                        SqlDbType = SqlDbType.BigInt,
                        Value = message.ID
                    },

                    new SqlParameter
                    {
                        ParameterName = $"@LocationID",
                        SqlDbType = SqlDbType.BigInt,
                        Value = message.LocationID
                    },

                    new SqlParameter
                    {
                        ParameterName = $"@DeviceID",
                        SqlDbType = SqlDbType.BigInt,
                        Value = message.DeviceID
                    },

                    new SqlParameter
                    {
                        ParameterName = $"@Body",
                        SqlDbType = SqlDbType.VarChar,
                        Size = 8000,
                        Value = message.Body
                    }
                };
            }
        }
        
        public static class SERVICES
        {
            public static SqlParameter[] AGENT_STATUS()
            {
                return new SqlParameter[]
                {
                    //OUTPUT
                    new SqlParameter
                    {
                        ParameterName = $"@Result",
                        SqlDbType = SqlDbType.Bit,
                        Direction = ParameterDirection.Output
                    }
                };
            }

            /// <summary>
            /// Has the same shape as AGENT_STATUS, a lone output bit, but is used with a different
            /// procedure by the caller.
            /// </summary>
            public static SqlParameter[] DATA_TRANSFER_JOB()
            {
                return new SqlParameter[]
                {
                    //OUTPUT
                    new SqlParameter
                    {
                        ParameterName = $"@Result",
                        SqlDbType = SqlDbType.Bit,
                        Direction = ParameterDirection.Output
                    }
                };
            }

            public static SqlParameter[] BROKER_STATUS(string dataBase)
            {
                return new SqlParameter[]
                {
                    //INPUT
                    new SqlParameter
                    {
                        // No Size is set, so SqlClient infers the nvarchar length from the value's
                        // length.
                        ParameterName = $"@Database", 
                        SqlDbType = SqlDbType.NVarChar,
                        Value = dataBase
                    },

                    //OUTPUT
                    new SqlParameter
                    {
                        ParameterName = $"@Result",
                        SqlDbType = SqlDbType.Bit,
                        Direction = ParameterDirection.Output
                    }
                };
            }
        }

        /// <summary>
        /// Parameter sets for saving text-overlay messages through the plain parameter procedures.
        /// </summary>
        internal static class EZPOSPARSER
        {
            internal static SqlParameter[] Params(TextOverlayMessageExtended message)
            {
                return new SqlParameter[]
                {
                    new SqlParameter()
                    {
                        ParameterName = "@RegisterNumber",
                        SqlDbType = SqlDbType.BigInt,
                        Value = message.RegisterNumber,
                    },
                    new SqlParameter()
                    {
                        ParameterName = "@Receipt",
                        SqlDbType = SqlDbType.NVarChar,
                        Value = message.Receipt,
                    },
                    new SqlParameter()
                    {
                        ParameterName = "@Videodatetime",
                        SqlDbType = SqlDbType.DateTime,
                        Value = message.VideoDateTime,
                    },
                    new SqlParameter()
                    {
                        ParameterName = "@CameraNumber",
                        SqlDbType = SqlDbType.SmallInt,
                        Value = message.CameraNumber,
                    },
                    new SqlParameter()
                    {
                        ParameterName = "@RegisterGUID",
                        SqlDbType = SqlDbType.UniqueIdentifier,
                        Value = message.RegisterGUID,
                    },
                    new SqlParameter()
                    {
                        ParameterName = "@VideoHQ",
                        SqlDbType = SqlDbType.Bit,
                        Value = message.VideoHQ,
                    },
                    new SqlParameter()
                    {
                        ParameterName = "@VideoLQ",
                        SqlDbType = SqlDbType.Bit,
                        Value = message.VideoLQ,
                    },
                    new SqlParameter()
                    {
                        ParameterName = "@ID",
                        SqlDbType = SqlDbType.BigInt,
                        Direction = ParameterDirection.Output,
                        IsNullable = true,
                    },
                };
            }

            internal static SqlParameter[] LocalTOParams(TextOverlayMessageExtended message, string mode)
            {
                return new SqlParameter[]
                {
                    new SqlParameter()
                    {
                        ParameterName = "@RegisterNumber",
                        SqlDbType = SqlDbType.BigInt,
                        Value = message.RegisterNumber,
                    },
                    new SqlParameter()
                    {
                        ParameterName = "@Receipt",
                        SqlDbType = SqlDbType.NVarChar,
                        Value = message.Receipt,
                    },
                    new SqlParameter()
                    {
                        ParameterName = "@Videodatetime",
                        SqlDbType = SqlDbType.DateTime,
                        Value = message.VideoDateTime,
                    },
                    new SqlParameter()
                    {
                        ParameterName = "@CameraNumber",
                        SqlDbType = SqlDbType.SmallInt,
                        Value = message.CameraNumber,
                    },
                    new SqlParameter()
                    {
                        ParameterName = "@RegisterGUID",
                        SqlDbType = SqlDbType.UniqueIdentifier,
                        Value = message.RegisterGUID,
                    },
                    new SqlParameter()
                    {
                        ParameterName = "@VideoHQ",
                        SqlDbType = SqlDbType.Bit,
                        Value = message.VideoHQ,
                    },
                    new SqlParameter()
                    {
                        ParameterName = "@VideoLQ",
                        SqlDbType = SqlDbType.Bit,
                        Value = message.VideoLQ,
                    },
                    new SqlParameter()
                    {
                        ParameterName = "@Mode",
                        SqlDbType = SqlDbType.Char,
                        Value = mode,
                    },
                    new SqlParameter()
                    {
                        ParameterName = "@ID",
                        SqlDbType = SqlDbType.BigInt,
                        Direction = ParameterDirection.Output,
                        IsNullable = true,
                    },
                };
            }
        }

        /// <summary>
        /// Parameter sets that send a text-overlay message as a one-row [dbo].[TextInformation]
        /// table instead of as scalars.
        /// </summary>
        internal static class TEXTOVERLAY
        {
            /// <summary>
            /// The row holds the video time, register GUID, camera number, the fixed mode character
            /// 't' and the receipt text. This table is the only parameter returned.
            /// </summary>
            internal static SqlParameter[] Params(TextOverlayMessageExtended message)
            {
                var table = new DataTable()
                {
                    Columns =
                    {
                        new DataColumn("TrnRTCDate", typeof(DateTime)),
                        new DataColumn("RegisterID", typeof(Guid)),
                        new DataColumn("CameraNo", typeof(short)),
                        new DataColumn("Mode", typeof(char)),
                        new DataColumn("Line", typeof(string)),
                    },
                    Rows =
                    {
                        new object[] 
                        {
                            message.VideoDateTime,
                            message.RegisterGUID,
                            message.CameraNumber,
                            't',
                            message.Receipt,
                        }
                    }
                };

                return new SqlParameter[]
                {
                    new SqlParameter()
                    {
                        ParameterName = "@TextInfoParams",
                        SqlDbType = SqlDbType.Structured,
                        TypeName = "[dbo].[TextInformation]",
                        Value = table
                    },
                };
            }

            /// <summary>
            /// Builds the same single-row table as Params, except that the caller's mode string
            /// fills the char Mode column in place of 't'.
            /// </summary>
            internal static SqlParameter[] LocalTOParams(TextOverlayMessageExtended message, string mode)
            {
                var table = new DataTable()
                {
                    Columns =
                    {
                        new DataColumn("TrnRTCDate", typeof(DateTime)),
                        new DataColumn("RegisterID", typeof(Guid)),
                        new DataColumn("CameraNo", typeof(short)),
                        new DataColumn("Mode", typeof(char)),
                        new DataColumn("Line", typeof(string)),
                    },
                    Rows =
                    {
                        new object[]
                        {
                            message.VideoDateTime,
                            message.RegisterGUID,
                            message.CameraNumber,
                            mode,
                            message.Receipt,
                        }
                    }
                };

                return new SqlParameter[]
                {
                    new SqlParameter()
                    {
                        ParameterName = "@TextInfoParams",
                        SqlDbType = SqlDbType.Structured,
                        TypeName = "[dbo].[TextInformation]",
                        Value = table
                    },
                };
            }
        }
    }
}
