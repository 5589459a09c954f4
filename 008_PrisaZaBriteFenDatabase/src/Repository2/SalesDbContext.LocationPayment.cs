/*
 * Links payments to locations by inserting the given PaymentID and LocationID pairs that are not
 * already stored, tagged with ProcessID; errors are logged and turned into false.
 */
using System.Collections.Generic;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Locations;
using Dapper;
using System;

namespace PrisaZa.BriteFen.Database.Repository2
{
    public partial class SalesDbContext : DbContext
    {
        public bool WriteLocationPayments( ICollection<LocationPayment> locationPayments )
        {
            try
            {
                this.Execute( sqlCommand: InsertLocationPayments,
                    parameters: SqlParameterFactory.LocationPaymentInsert(
                        processID: this.ProcessID,
                        locationPayments: locationPayments ) );
                this.LogTrace( $"New location-payment pairs ({ locationPayments.Count }) have been written." );

                // Also true when every pair already existed and nothing was added.
                return true;
            }
            catch ( Exception ex )
            {
                this.LogError( $"New location-payment pairs have not been written. Error message: {ex.Message}", ex );
                return false;
            }
        }

        #region SQL Statements

        /// <summary>
        /// Only pairs with no matching row survive the LEFT JOIN and IS NULL filter, so the insert
        /// can be repeated safely; the nolock hint avoids waiting on shared locks.
        /// </summary>
        readonly string InsertLocationPayments =
@"INSERT INTO
    [Payment].[LocationPayments]
    (
        [PaymentID]
        , [LocationID]
        , [CreatedBy]
    )
SELECT
    [T].[PaymentID]
    , [T].[LocationID]
    , @ProcessID
FROM
    @LocationPayments AS [T]
        LEFT JOIN
            [Payment].[LocationPayments] AS [LP] WITH(nolock)
                ON [LP].[PaymentID] = [T].[PaymentID]
                    AND
                    [LP].[LocationID] = [T].[LocationID]
WHERE
    [LP].[LocationPaymentID] IS NULL;";

        #endregion
    }
}
