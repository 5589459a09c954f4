/*
 * Pairs an error with the table it concerns. The error is typed as object, so handlers must check
 * that it is an Exception before using it as one.
 */
using System;

namespace PrisaZa.DataCaptureNotifications.Model
{
    public class NotifierExceptionEventArgs : EventArgs
    {
        #region Constructor

        public NotifierExceptionEventArgs(object exceptionObject, string tableName)
        {
            ExceptionObject = exceptionObject;
            TableName = tableName;
        }

        #endregion //Constructor

        #region Properties

        public string TableName { get; private set; }

        public object ExceptionObject { get; private set; }

        #endregion //Properties
    }
}
