/*
 * Holds read-only lookups for receipt tags, content tags, their per-language names and the
 * language list.
 */
namespace PrisaZa.BriteFen.Database.Repository2
{
    public static partial class SQL2
    {
        internal static class DICTIONARIES
        {
            /// <summary>
            /// Receipt tags as ID, Name and Value, in tag ID order.
            /// </summary>
            internal const string SELECT_SALE_TAGS = @"SELECT
    [ReceiptTagID] AS [ID]
    , [Name]	
    , [Value]
FROM
    [Transaction].[ReceiptTags] WITH(nolock)
ORDER BY 
    [ReceiptTagID] ASC;";

            /// <summary>
            /// Content tags, with Value renamed DisplayAs.
            /// </summary>
            internal const string SELECT_REPORT_TAGS = @"SELECT
    [ContentTagID] AS [ID]
    , [Name]	
    , [Value] As [DisplayAs]
FROM
    [Register].[ContentTags] WITH(nolock)
ORDER BY 
    [ContentTagID] ASC;";

            /// <summary>
            /// Per-language names of content tags, ordered only by LanguageID, so rows within one
            /// language come in no fixed order.
            /// </summary>
            internal const string SELECT_REPORT_TRANSLATION = @"SELECT
    [ElementID]
    , [LanguageID]	
    , [Value] AS [Name]
FROM
    [LanguageDictionary].[EZ360Reports_Register_ContentTags] WITH(nolock)
ORDER BY 
    [LanguageID] ASC;";

            internal const string SELECT_SALE_TRANSLATION = @"SELECT
    [ElementID]
    , [LanguageID]	
    , [Value] AS [Name]
FROM
    [LanguageDictionary].[EZ360Sales_Transaction_ReceiptTags] WITH(nolock)
ORDER BY 
    [LanguageID] ASC;";

            internal const string SELECT_LANGUAGES = @"SELECT
    [LanguageID] AS [ID]
    , [Name]	
    , [DisplayAs]
    , [Code]
    , [CultureCode]
FROM
    [LanguageDictionary].[Languages] WITH(nolock)
ORDER BY 
    [LanguageID]";
        }
    }
}
