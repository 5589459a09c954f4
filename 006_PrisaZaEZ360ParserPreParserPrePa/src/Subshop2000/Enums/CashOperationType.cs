/*
 * Cash operation kinds. CashIn and CASHIN are separate values with different ordinals, and so are
 * CashDrop and CASHDROP.
 */
namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000.Enums
{
    internal enum CashOperationType
    {
        CashIn,
        CashDrop,
        Unknown,
        CASHDROP,
        CASHIN,
        CASHIN_ITEMS,
        PAIDOUT
    }
}
