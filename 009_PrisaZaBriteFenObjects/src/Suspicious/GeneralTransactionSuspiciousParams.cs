/*
 * Thresholds for GeneralTransactionSuspicious, each with a default, so a new instance carries the
 * standard rule values. For example, a deleted quantity above 5 or a net below 0 flags a cash
 * transaction.
 */
namespace PrisaZa.BriteFen.Objects.Suspicious
{
    using PrisaZa.BriteFen.Objects.Suspicious.Abstraction;

    public class GeneralTransactionSuspiciousParams : IParams
    {
        public int DeletedProductsCount { get; set; } = 5;
        public decimal MinNetValue { get; set; } = 0;
        public decimal MaxNetValue { get; set; } = new decimal(5);
        public decimal MaxDeletedProductsAmountValue { get; set; } = new decimal(4);
        public decimal MinDeletedProductsRangeValue { get; set; } = 0;
        /// <summary>
        /// Built from the double 1.00, which gives decimal 1. The range is inclusive at both ends.
        /// </summary>
        public decimal MaxDeletedProductsRangeValue { get; set; } = new decimal(1.00);
        public decimal MaxDeletedProductsSumValue { get; set; } = new decimal(5);
        public decimal MaxProductsCountMinusDeletedProductsCountValue { get; set; } = new decimal(2);
    }
}
