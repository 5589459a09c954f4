/*
 * Numbered from 1 (Undefined) to 4, so a default value of 0 matches no member.
 */
namespace PrisaZa.BriteFen.Objects.Products.Enums
{
    public enum CorrectionType
    {
        Undefined = 1,
        Canceled,
        Voided,
        CanceledOrVoided
    }
}
