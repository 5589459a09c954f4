/*
 * Merges taxes by name and writes each stored TaxID back onto the matching Tax object. The
 * collection goes to the database as a table parameter, OUTPUT returns an ID and name for each
 * existing or new row, and both lists are sorted by name so that positions correspond. A database
 * error is logged and returns false with no ID assigned.
 */
using System.Collections.Generic;
using System.Linq;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Products;
using Dapper;
using System;
using PrisaZa.BriteFen.Objects.Taxes;

namespace PrisaZa.BriteFen.Database.Repository2
{
    public partial class SalesDbContext : DbContext
    {
        public bool WriteTaxes( ICollection<Tax> taxes )
        {
            ICollection<Tax> mergeResults = null;

            try
            {
                // The no-op update in the matched branch makes taxes that already exist appear in
                // OUTPUT as well.
                mergeResults = this.Read<Tax>(
                    sqlCommand: InsertTaxes,
                    parameters: SqlParameterFactory.TaxInsert(
                        processID: this.ProcessID,
                        taxes: taxes ) );
                this.LogTrace( $"New taxes ({ taxes.Count }) have been written." );
            }
            catch ( Exception ex )
            {
                this.LogError( $"New taxes have not been written. Error message: { ex.Message }", ex );
                return false;
            }

            // The stored name is uppercased, so names are compared without regard to case to make
            // inputs and outputs sort alike.
            var sortedTaxes = taxes.OrderBy( t => t.Name, StringComparer.OrdinalIgnoreCase ).AsList();
            var sortedMergeResults = mergeResults.OrderBy( t => t.Name, StringComparer.OrdinalIgnoreCase ).AsList();

            for ( int i = 0; i < sortedTaxes.Count; i++ )
            {
                // Example: "VAT" and "City" sort to City, VAT; rows CITY and VAT follow the same
                // order, so City takes CITY's ID.
                sortedTaxes[ i ].ID = sortedMergeResults[ i ].ID;
            }

            return true;
        }


        #region SQL Statements

        /// <summary>
        /// Here the target is aliased T and the source X; OUTPUT aliases TaxID to ID so rows map
        /// onto Tax.
        /// </summary>
        readonly string InsertTaxes =
@"MERGE INTO
    [Transaction].[Taxes] AS [T]
USING
    @Taxes AS [X]
ON
    [T].[Name] = [X].[Name]
WHEN MATCHED THEN
    UPDATE
        SET [ModifiedBy] = [T].[ModifiedBy]
WHEN NOT MATCHED THEN
    INSERT 
    (
        [Name]
        , [DisplayAs]
        , [CreatedBy]
    )
    VALUES
    (
        UPPER( [X].[Name] )
        , [X].[Name]
        , @ProcessID
    )
OUTPUT
    INSERTED.[TaxID] AS [ID]
    , INSERTED.[Name];";

        #endregion
    }
}
