/*
 * Merges payments by name and writes each stored PaymentID back onto the matching input object.
 * The payment collection is sent as a table parameter, the MERGE outputs an ID and name for every
 * existing or new row, and inputs and outputs are paired by sorted position. A database error is
 * logged and returns false, leaving all IDs untouched.
 */
using System.Collections.Generic;
using System.Linq;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Products;
using Dapper;
using System;
using PrisaZa.BriteFen.Objects.Payments;

namespace PrisaZa.BriteFen.Database.Repository2
{
    public partial class SalesDbContext : DbContext
    {
        public bool WritePayments( ICollection<Payment> payments )
        {
            ICollection<Payment> mergeResults = null;

            try
            {
                // Because the matched branch performs a no-op update, existing payments also
                // appear in OUTPUT and keep their current IDs.
                mergeResults = this.Read<Payment>(
                    sqlCommand: InsertPayments,
                    parameters: SqlParameterFactory.PaymentInsert(
                        processID: this.ProcessID,
                        payments: payments ) );
                this.LogTrace( $"New payments ({ payments.Count }) have been written." );
            }
            catch ( Exception ex )
            {
                this.LogError( $"New payments have not been written. Error message: { ex.Message }", ex );
                return false;
            }

            // Input and output must sort into the same order. Output names are uppercased on
            // insert, so names are compared without regard to case.
            var sortedPayments = payments.OrderBy( p => p.Name, StringComparer.OrdinalIgnoreCase ).AsList();
            var sortedMergeResults = mergeResults.OrderBy( p => p.Name, StringComparer.OrdinalIgnoreCase ).AsList();

            for ( int i = 0; i < sortedPayments.Count; i++ )
            {
                // Example: inputs "Visa" and "Cash" sort to Cash, Visa; rows CASH and VISA sort
                // alike, so Cash takes CASH's ID. Name is the only key, so names must be distinct
                // regardless of case.
                sortedPayments[ i ].ID = sortedMergeResults[ i ].ID;
            }

            return true;
        }


        #region SQL Statements

        /// <summary>
        /// The input's CategoryID is stored as PaymentCategoryID, and OUTPUT aliases PaymentID to
        /// ID for mapping onto Payment.
        /// </summary>
        readonly string InsertPayments =
@"MERGE INTO
    [Transaction].[Payments] AS [P]
USING
    @Payments AS [T]
ON
    [P].[Name] = [T].[Name]
WHEN MATCHED THEN
    UPDATE
        SET [ModifiedBy] = [P].[ModifiedBy]
WHEN NOT MATCHED THEN
    INSERT 
    (
        [Name]
        , [DisplayAs]
        , [PaymentCategoryID]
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
    INSERTED.[PaymentID] AS [ID]
    , INSERTED.[Name];";

        #endregion
    }
}
