/*
 * Kinds of report item, numbered 0 (Price) through 5 (Custom).
 */
namespace PrisaZa.BriteFen.Objects.Reports
{
    public enum ReportItemType
    {
        Price = 0,
        Quantity,
        Text,
        Header,
        Amount,
        Custom
    }
}
