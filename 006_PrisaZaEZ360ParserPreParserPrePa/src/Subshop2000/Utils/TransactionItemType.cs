/*
 * Item kinds with fixed numbers 0 to 4. These numbers differ from the ordinals of the same names
 * in CashOperationType.
 */
namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000.Utils
{
    internal enum TransactionItemType
    {
        CASHDROP = 0,
        CASHIN = 1,
        PAIDOUT = 2,
        CASHIN_ITEMS = 3,
        UNDEFINED = 4
    }
}
