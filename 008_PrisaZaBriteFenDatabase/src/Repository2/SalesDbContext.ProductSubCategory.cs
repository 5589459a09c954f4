/*
 * Writes product subcategories with a single MERGE keyed on name and category ID, then copies the
 * database IDs back onto the input objects. The MERGE output rows are paired with the inputs by
 * sorting both lists the same way (name ignoring case, then category ID) and matching them by
 * position. If the MERGE throws, the error is logged, false is returned and no IDs are assigned.
 */
namespace PrisaZa.BriteFen.Database.Repository2 {
    using Dapper;
    using PrisaZa.BriteFen.Database.Repository2.MergeModels;
    using PrisaZa.BriteFen.Objects.Products;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public partial class SalesDbContext  {
        public bool WriteProductSubCategories( ICollection<ProductSubCategory> productSubCategories ) {
            ICollection<ProductSubcategoryMergeModel> rowSubcollection = null;

            try {
                // The matched branch sets ModifiedBy to its own value so that existing rows also
                // appear in OUTPUT; new rows store the name upper-cased in Name and as given in
                // DisplayAs.
                var sql = @"MERGE INTO
    [Product].[Subcategories] AS [C]
USING 
    @Subcategories AS [T]
ON
    [C].[Name] = [T].[Name]
    AND	
    [C].[CategoryID] = [T].[CategoryID]
WHEN MATCHED THEN
    UPDATE
        SET [ModifiedBy] = [C].[ModifiedBy]
WHEN NOT MATCHED THEN
    INSERT 
    ( 
        [Name]
        , [DisplayAs]
        , [CategoryID]
        , [CreatedBy]
    )
    VALUES 
    ( 
        UPPER( [T].[Name] )
        , [T].[Name]
        , [T].[CategoryID]
        , @ProcessID
    )
OUTPUT
    [INSERTED].[SubcategoryID]
    , [INSERTED].[Name]
    , [INSERTED].[CategoryID];";

                rowSubcollection = Read<ProductSubcategoryMergeModel>( sql, SqlParameterFactory.ProductSubcategoryInsert( ProcessID, productSubCategories ) );

                this.LogTrace( $"New products' subcategories ({productSubCategories.Count}) have been written." );
            } catch ( Exception exc ) {
                this.LogError( $"New products' subcategories have not been written. Error message: {exc.Message}", exc );
                return false;
            }

            // Merge IDs from Merge OUTPUT clause into the product subcategories.
            var orderedSubcollection = productSubCategories
                .OrderBy( s => s.Name, StringComparer.OrdinalIgnoreCase )
                .ThenBy( s => s.Category.ID )
                .ToList();

            // Sorting ignores case because inserted rows return the upper-cased name, for example
            // "Soda" in the input against "SODA" in the output.
            var orderedRowSubcollection = rowSubcollection
                .OrderBy( s => s.Name, StringComparer.OrdinalIgnoreCase )
                .ThenBy( s => s.CategoryID )
                .ToList();

            // Pairing by index relies on the output holding exactly one row per input subcategory,
            // each under the same name and category.
            for ( int i = 0; i < orderedSubcollection.Count; i++ ) {
                orderedSubcollection[ i ].ID = orderedRowSubcollection[ i ].SubcategoryID;
            }

            return true;
        }
    }
}
