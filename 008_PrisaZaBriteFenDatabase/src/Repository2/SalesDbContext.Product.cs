/*
 * Writes products and product categories through MERGE statements and copies the stored keys back
 * onto the given objects. Each method passes the collection as a table parameter from
 * SqlParameterFactory, reads the OUTPUT rows into a merge model, then sorts inputs and results on
 * matching keys and assigns IDs by position. Product sorting reads SubCategory.ID,
 * RegisterModel.ID and Brand.ID, and category sorting reads Brand.ID, so those objects must be set
 * and hold stored IDs. Errors are logged and return false before any ID is assigned.
 */
using System.Collections.Generic;
using System.Linq;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Products;
using Dapper;
using System;
using PrisaZa.BriteFen.Database.Repository2.MergeModels;

namespace PrisaZa.BriteFen.Database.Repository2
{
    public partial class SalesDbContext : DbContext
    {
        /// <summary>
        /// Merges products and copies the stored ProductID onto each object. Products are paired
        /// with result rows by sorting both on PLU, subcategory, register model, brand and the
        /// meal-set and modifier flags.
        /// </summary>
        public bool WriteProducts( ICollection<Product> products )
        {
            ICollection<ProductsMergeModel> mergeResults = null;

            try
            {
                // Unlike the other merges here, a matched product is really updated: ModifiedBy,
                // ModifiedOn and, when it differs, Name change, and the row is still returned in
                // OUTPUT.
                mergeResults = this.Read<ProductsMergeModel>(
                    sqlCommand: InsertProducts,
                    parameters: SqlParameterFactory.ProductInsert(
                        processID: this.ProcessID,
                        products: products ) );
                this.LogTrace( $"New products ({ products.Count }) have been written." );
            }
            catch ( Exception ex )
            {
                this.LogError( $"New products have not been written. Error message {ex.Message}", ex );
                return false;
            }

            // Result rows carry the keys as stored, so this order matches the input order only
            // when each product's key values equal those sent in the parameter.
            var ids = mergeResults.OrderBy( p => p.PLU )
                .ThenBy( p => p.SubcategoryID )
                .ThenBy( p => p.RegisterModelID )
                .ThenBy( p => p.BrandID )
                .ThenBy( p => p.IsMealSet )
                .ThenBy( p => p.IsModifier )
                .AsList();

            var sortedProducts = products.OrderBy( p => p.PLU )
                .ThenBy( p => p.SubCategory.ID )
                .ThenBy( p => p.RegisterModel.ID )
                .ThenBy( p => p.Brand.ID )
                .ThenBy( p => p.IsMealSet )
                .ThenBy( p => p.IsQualifier )
                .AsList();

            for ( int i = 0; i < sortedProducts.Count; i++ )
            {
                // Example: products with PLU 200 and 105 sort to 105, 200; the result rows sort
                // the same way, so the 105 product receives the first row's ProductID.
                sortedProducts[ i ].ID = ids[ i ].ProductID;
            }

            return true;
        }

        /// <summary>
        /// Categories are merged on name and brand together, so one name can exist once per brand;
        /// each input gets the CategoryID of the row that sorts to its place.
        /// </summary>
        public bool WriteProductCategories( ICollection<ProductCategory> productCategories )
        {
            ICollection<ProductCategoryMergeModel> mergeResults = null;

            try
            {
                mergeResults = this.Read<ProductCategoryMergeModel>(
                    sqlCommand: InsertProductCategories,
                    parameters: SqlParameterFactory.ProductCategoryInsert(
                        processID: this.ProcessID,
                        productCategories: productCategories ) );
                this.LogTrace( $"New products' categories ({ productCategories.Count } have been written." );
            }
            catch ( Exception ex )
            {
                this.LogError( $"New products' categories have not been written. Error message: { ex.Message }", ex );
                return false;
            }

            var sortedProductCategories = productCategories.OrderBy( p => p.Name, StringComparer.OrdinalIgnoreCase ).ThenBy( p => p.Brand.ID ).AsList();
            var sortedMergeResults = mergeResults.OrderBy( p => p.Name, StringComparer.OrdinalIgnoreCase ).ThenBy( p => p.BrandID ).AsList();

            for ( int i = 0; i < sortedProductCategories.Count; i++ )
            {
                // Example: "Drinks" for brands 2 and 1 sort to brand 1, then brand 2, on both
                // sides, so each keeps the ID of its own brand's row.
                sortedProductCategories[ i ].ID = sortedMergeResults[ i ].CategoryID;
            }

            return true;
        }

        #region SQL Statements

        /// <summary>
        /// Null IsMealSet and IsModifier count as 0 in the match. On a match, a null incoming Name
        /// makes the comparison unknown, so the stored name is kept; a changed name is written as
        /// given, while inserts store it uppercased.
        /// </summary>
        readonly string InsertProducts =
@"
MERGE INTO
    [Product].[Products] AS [P]
USING 
    @Products AS [T]
ON
    [P].[PLU] = [T].[PLU]
    AND	
    [P].[SubCategoryID] = [T].[SubCategoryID]
    AND
    [P].[RegisterModelID] = [T].[RegisterModelID]
    AND
    [P].[BrandID] = [T].[BrandID]
    AND
    ISNULL( [P].[IsMealSet], 0 ) = ISNULL( [T].[IsMealSet], 0 )
    AND
    ISNULL( [P].[IsModifier], 0 ) = ISNULL( [T].[IsModifier], 0 )
WHEN MATCHED THEN
    UPDATE
        SET [ModifiedBy] = @ProcessID
            , [ModifiedOn] = GETUTCDATE()
            , [Name] = CASE WHEN [T].[Name] <> [P].[Name] THEN [T].[Name] ELSE [P].[Name] END,
              [SubCategoryID] = CASE WHEN [T].[SubCategoryID] <> [P].[SubCategoryID] THEN [T].[SubCategoryID] ELSE [P].[SubCategoryID] END
WHEN NOT MATCHED THEN
    INSERT 
    ( 
        [SubcategoryID]
        , [RegisterModelID]
        , [BrandID]
        , [PLU]
        , [Name]
        , [DisplayAs]
        --, [IsUnit]
        , [IsMealSet]
        , [IsModifier]
        , [CreatedBy]
    )
    VALUES 
    ( 
        [T].[SubcategoryID]
        , [T].[RegisterModelID]
        , [T].[BrandID]
        , [T].[PLU]
        , UPPER( [T].[Name] )
        , [T].[DisplayAs]
        --, [T].[IsUnit]
        , [T].[IsMealSet]
        , [T].[IsModifier] 
        , @ProcessID
    )
OUTPUT
    [INSERTED].[ProductID]
    , [INSERTED].[PLU]
    , [INSERTED].[SubCategoryID]
    , [INSERTED].[RegisterModelID]
    , [INSERTED].[BrandID]
    , [INSERTED].[IsMealSet]
    , [INSERTED].[IsModifier];
";

        /// <summary>
        /// A new category keeps the uppercased name in Name and the name as given in DisplayAs;
        /// OUTPUT returns BrandID, CategoryID and Name for the two-key pairing.
        /// </summary>
        readonly string InsertProductCategories =
@"MERGE INTO
    [Product].[Categories] AS [C]
USING 
    @Categories AS [T]
ON
    [C].[Name] = [T].[Name]
    AND
    [C].[BrandID] = [T].[BrandID]
WHEN MATCHED THEN
    UPDATE
        SET [ModifiedBy] = [C].[ModifiedBy]
WHEN NOT MATCHED THEN
    INSERT 
    ( 
        [Name]
        , [DisplayAs]
        , [BrandID]
        , [CreatedBy]
    )
    VALUES 
    ( 
        UPPER( [T].[Name] )
        , [T].[Name]
        , [T].[BrandID]
        , @ProcessID
    )
OUTPUT
    [INSERTED].[BrandID]
    ,[INSERTED].[CategoryID]
    , [INSERTED].[Name];";

        #endregion
    }
}
