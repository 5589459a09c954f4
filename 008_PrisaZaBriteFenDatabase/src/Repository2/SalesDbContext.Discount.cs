/*
 * Writes discounts and discount categories through SQL MERGE statements and copies the stored keys
 * back onto the caller's objects. Each method sends the whole collection as a table parameter from
 * SqlParameterFactory, reads one output row per merged row, and pairs inputs with outputs by
 * sorting both on the same keys. A failed call is logged and returns false with no IDs changed.
 * Discounts are sorted by Category.ID, RegisterModel.ID and Brand.ID, so those objects must be set
 * and already hold stored IDs to line up with the returned rows.
 */
using System.Collections.Generic;
using System.Linq;
using PrisaZa.BriteFen.Objects;
using Dapper;
using PrisaZa.BriteFen.Objects.Discounts;
using System;
using PrisaZa.BriteFen.Database.Repository2.MergeModels;

namespace PrisaZa.BriteFen.Database.Repository2
{
    public partial class SalesDbContext : DbContext
    {
        /// <summary>
        /// Pairing by index assumes one result row per input; if fewer rows come back, ids[i]
        /// throws instead of the method returning false.
        /// </summary>
        public bool WriteDiscounts( ICollection<Discount> discounts )
        {
            ICollection<DiscountsMergeModel> mergeResults = null;

            try
            {
                // The matched branch sets ModifiedBy to its own value, which changes nothing but
                // puts existing discounts into OUTPUT with their current DiscountID next to newly
                // inserted ones.
                mergeResults = this.Read<DiscountsMergeModel>(
                        sqlCommand: InsertDiscounts,
                        parameters: SqlParameterFactory.DiscountInsert(
                            processID: this.ProcessID, 
                            discounts: discounts ) );
                this.LogTrace( $"New discounts ({ discounts.Count }) have been written." );
            }
            catch ( Exception ex )
            {
                this.LogError( $"New discounts have not been written. Error message: { ex.Message }", ex );
                return false;
            }

            // Results are sorted by the same five keys as the inputs so that row i matches
            // discount i. Stored names are uppercased, so names are compared without regard to case.
            var ids = mergeResults.OrderBy( d => d.Name, StringComparer.OrdinalIgnoreCase )
                .ThenBy( d => d.DiscountCategoryID )
                .ThenBy( d => d.RegisterModelID )
                .ThenBy( d => d.BrandID )
                .ThenBy( d => d.IsTransactionDiscount )
                .AsList();

            // Sort and pair
            var sortedDiscounts = discounts.OrderBy( d => d.Name, StringComparer.OrdinalIgnoreCase )
                .ThenBy( d => d.Category.ID )
                .ThenBy( d => d.RegisterModel.ID )
                .ThenBy( d => d.Brand.ID )
                .ThenBy( d => d.IsTransactionDiscount )
                .AsList();

            for ( int i = 0; i < sortedDiscounts.Count; i++ )
            {
                // Example: inputs "Staff" and "Coupon" with equal other keys sort to Coupon,
                // Staff; rows COUPON and STAFF sort the same way, so Coupon receives COUPON's
                // DiscountID.
                sortedDiscounts[ i ].ID = ids[ i ].DiscountID;
            }

            return true;
        }

        public bool WriteDiscountCategories( ICollection<DiscountCategory> categories )
        {
            ICollection<DiscountCategory> mergeResults = null;

            try
            {
                mergeResults = this.Read<DiscountCategory>(
                        sqlCommand: InsertCategories,
                        parameters: SqlParameterFactory.DiscountCategoryInsert(
                            processID: this.ProcessID, 
                            categories: categories ) );
                this.LogTrace( $"New discount categories ({ categories.Count }) have been written." );
            }
            catch ( Exception ex )
            {
                this.LogError( $"New discount categories have not been written. Error message {ex.Message}", ex );
                return false;
            }

            // Name is the only sort key, so the pairing relies on category names being distinct
            // regardless of case.
            var sortedCategories = categories.OrderBy( c => c.Name, StringComparer.OrdinalIgnoreCase ).AsList();
            var sortedMergeResults = mergeResults.OrderBy( c => c.Name, StringComparer.OrdinalIgnoreCase ).AsList();

            for ( int i = 0; i < sortedCategories.Count; i++ )
            {
                sortedCategories[ i ].ID = sortedMergeResults[ i ].ID;
            }

            return true;
        }

        #region SQL Statements

        /// <summary>
        /// A null IsTransactionDiscount counts as 0 on both sides of the match. New rows store the
        /// name uppercased with ProcessID as CreatedBy, and OUTPUT aliases CategoryID to
        /// DiscountCategoryID for the merge model.
        /// </summary>
        readonly string InsertDiscounts =
@"MERGE INTO
    [Discount].[Discounts] AS [D]
USING 
    @Discounts AS [T]
ON
    [D].[Name] = [T].[Name]
    AND	
    [D].[CategoryID] = [T].[CategoryID]
    AND
    [D].[RegisterModelID] = [T].[RegisterModelID]
    AND
    [D].[BrandID] = [T].[BrandID]
    AND
    ISNULL( [D].[IsTransactionDiscount], 0 ) = ISNULL( [T].[IsTransactionDiscount], 0 )
WHEN MATCHED THEN
    UPDATE
        SET [ModifiedBy] = [D].[ModifiedBy]
WHEN NOT MATCHED THEN
    INSERT 
    ( 
        [CategoryID]
        , [RegisterModelID]
        , [BrandID]
        , [Name]
        , [DisplayAs]
        , [IsTransactionDiscount]
        , [IsEmployeeMeal]
        , [CreatedBy]
    )
    VALUES 
    ( 
        [T].[CategoryID]
        , [T].[RegisterModelID]
        , [T].[BrandID]
        , UPPER( [T].[Name] )
        , [T].[DisplayAs]
        , [T].[IsTransactionDiscount]
        , [T].[IsEmployeeMeal]
        , @ProcessID
    )
OUTPUT
    [INSERTED].[DiscountID]
    , [INSERTED].[Name]
    , [INSERTED].[CategoryID] AS [DiscountCategoryID]
    , [INSERTED].[RegisterModelID]
    , [INSERTED].[BrandID]
    , [INSERTED].[IsTransactionDiscount];
";

        /// <summary>
        /// A new category stores the name uppercased in Name and as given in DisplayAs; OUTPUT
        /// aliases CategoryID to ID so rows map straight onto DiscountCategory.
        /// </summary>
        readonly string InsertCategories =
@"MERGE INTO
    [Discount].[Categories] AS [C]
USING 
    @Categories AS [T]
ON
    [C].[Name] = [T].[Name]
WHEN MATCHED THEN
    UPDATE
        SET [ModifiedBy] = [C].[ModifiedBy]
WHEN NOT MATCHED THEN
    INSERT 
    ( 
        [Name]
        , [DisplayAs]
        , [CreatedBy]
    )
    VALUES 
    ( 
        UPPER( [T].[Name] )
        , [T].[Name]
        , @ProcessID
    )
OUTPUT
    [INSERTED].[CategoryID] AS [ID]
    , [INSERTED].[Name];";

        #endregion
    }
}
