/*
 * Inserts every given transaction action into the actions table in one statement, using a table
 * parameter built by SqlParameterFactory and ProcessID as CreatedBy. The result is true on success
 * and false when the database call throws.
 */
using System;
using System.Collections.Generic;
using PrisaZa.BriteFen.Objects;
using Dapper;
using PrisaZa.BriteFen.Objects.Actions;

namespace PrisaZa.BriteFen.Database.Repository2
{
    public partial class SalesDbContext : DbContext
    {
        public bool WriteActions( ICollection<TransactionAction> actions )
        {
            // Starts true and is set to false only in the catch block.
            bool success = true;

            try
            {
                this.Execute( sqlCommand: InsertActions,
                    parameters: SqlParameterFactory.ActionInsert(
                        processID: this.ProcessID, 
                        actions: actions ) );
                this.LogTrace( $"Actions in transactions ({ actions.Count }) have been written." );
            }
            catch ( Exception ex )
            {
                // The failure is recorded through LogTrace with the exception message only, and
                // the method still returns normally.
                this.LogTrace( $"Actions in transactions have not been written. Error message: { ex.Message }" );
                success = false;
            }

            return success;
        }

        #region SQL Statements

        /// <summary>
        /// Has no existence check, so each call inserts every row it receives; the selected columns
        /// come from the table parameter by name.
        /// </summary>
        readonly string InsertActions =
@"INSERT INTO
    [Transaction].[TransactionActions]
    (
        [TransactionID]
        , [ActionID]
        , [EmployeeID]
        , [RegisterID]
        , [LocationID]
        , [TypeID]
        , [Count]
        , [Order]
        , [Description]        
        , [Value]
        , [ValueID]
        , [Duration]
        , [BusinessDayKey]
        , [BusinessTimeKey]
        , [BusinessTimeExtKey]
        , [ActionDateTime]
        , [VideoDateTime]
        , [CreatedBy]
    )
SELECT
    [TransactionID]
    , [ActionID]
    , [EmployeeID]
    , [RegisterID]
    , [LocationID]
    , [TypeID]
    , [Count]
    , [Order]
    , [Description]     
    , [Value]
    , [ValueID]
    , [Duration]
    , [BusinessDayKey]
    , [BusinessTimeKey]
    , [BusinessTimeExtKey]
    , [ActionDateTime]
    , [VideoDateTime]
    , @ProcessID
FROM
    @TransactionActions;";

        #endregion
    }
}
