/*
 * Links discounts to locations by inserting the given DiscountID and LocationID pairs that are not
 * yet stored, tagged with ProcessID; failures are logged and reported as false.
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
        public bool WriteLocationDiscounts( ICollection<LocationDiscount> locationDiscounts )
        {
            try
            {
                this.Execute( sqlCommand: InsertLocationDiscounts,
                    parameters: SqlParameterFactory.LocationDiscounts(
                        processID: this.ProcessID,
                        locationDiscounts: locationDiscounts ) );
                this.LogTrace( $"New location-discount pairs ({ locationDiscounts.Count }) have been written." );

                // Also true when every pair already existed and no row was inserted.
                return true;
            }
            catch ( Exception ex )
            {
                this.LogError( $"New location-discount pairs have not been written. Error mesage: { ex.Message }", ex );
                return false;
            }
        }

        #region SQL Statements

        /// <summary>
        /// The LEFT JOIN with the IS NULL filter drops pairs already in the table, so repeating the
        /// same set inserts nothing; the nolock hint reads the table without taking shared locks.
        /// </summary>
        readonly string InsertLocationDiscounts =
@"INSERT INTO
    [Discount].[LocationDiscounts]
    (
        [DiscountID]
        , [LocationID]
        , [CreatedBy]
    )
SELECT
    [T].[DiscountID]
    , [T].[LocationID]
    , @ProcessID
FROM
    @LocationDiscounts AS [T]
        LEFT JOIN
            [Discount].[LocationDiscounts] AS [LD] WITH(nolock)
                ON [LD].[DiscountID] = [T].[DiscountID]
                    AND
                    [LD].[LocationID] = [T].[LocationID]
WHERE
    [LD].[LocationDiscountID] IS NULL;";

        #endregion
    }
}
