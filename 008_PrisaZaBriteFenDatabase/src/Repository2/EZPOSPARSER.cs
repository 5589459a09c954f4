namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        /// <summary>
        /// Holds the call to the text overlay parser procedure in the EZPOSParser database.
        /// </summary>
        internal static class EZPOSPARSER
        {
            #region EXECUTE

            /// <summary>
            /// Executes text overlay parser on given transaction.
            /// </summary>
            internal const string EXECUTE = @"EXEC EZPOSParser.[Parser].[PrepareTextOverlayData] @RegisterNumber, @Receipt, @Videodatetime";

            #endregion
        }
    }
}
