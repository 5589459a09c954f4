/*
 * Flags a transaction as suspicious using rules over its deleted products, product amounts and net
 * value. The rules run only when some payment is cash and some product was deleted, and the first
 * rule that decides returns. IsSuspicious is only ever set to true, never cleared.
 */
namespace PrisaZa.BriteFen.Objects.Suspicious
{
    using PrisaZa.BriteFen.Objects.Suspicious.Abstraction;
    using PrisaZa.BriteFen.Objects.Transactions;
    using System;
    using System.Linq;

    public class GeneralTransactionSuspicious : ITransactionSuspicious
    {
        public static IParams DefaultParams = new GeneralTransactionSuspiciousParams();

        public void SetTransactionIsSuspicious(Transaction t, IParams param)
        {
            // Any other IParams type, including null, throws ArgumentException.
            if (param is GeneralTransactionSuspiciousParams parameters)
            {
                if (t.Payments.Any(p => p.Payment.Category.IsCash) && t.DeletedProducts.Any())
                {
                    // Quantities are summed first and then made positive, so +2 and -2 cancel to
                    // 0.
                    var deletedProductsCount = Math.Abs(t.DeletedProducts.Sum(d => d.Item.Quantity));
                    var productsCount = Math.Abs(t.Products.Sum(p => p.Quantity));

                    // This exemption is checked first: a net of 5 or more with at least 2 products
                    // leaves the flag untouched, even if later rules would match.
                    if (t.Net >= parameters.MaxNetValue && productsCount >= parameters.MaxProductsCountMinusDeletedProductsCountValue)
                    {
                        return;
                    }
                    if (t.DeletedProducts.Any(p => p.Item.Amount >= parameters.MaxDeletedProductsAmountValue))
                    {
                        t.IsSuspicious = true;
                        return;
                    }

                    var deletedProductsSum = t.DeletedProducts.Sum(p => p.Item.Amount);
                    // Example with the defaults: a product of amount 0.80 plus deleted amounts of
                    // 3 and 2.5 (sum 5.5) flags the transaction. The single-item rule above did
                    // not flag it, because both deleted amounts are below 4.
                    if (t.Products.Any(p => p.Amount >= parameters.MinDeletedProductsRangeValue && p.Amount <= parameters.MaxDeletedProductsRangeValue) && deletedProductsSum >= parameters.MaxDeletedProductsSumValue)
                    {
                        t.IsSuspicious = true;
                        return;
                    }
                    if (t.Net < parameters.MinNetValue)
                    {
                        t.IsSuspicious = true;
                        return;
                    }
                    if (deletedProductsCount > parameters.DeletedProductsCount)
                    {
                        t.IsSuspicious = true;
                        return;
                    }
                }

            }
            else
            {
                throw new ArgumentException("Invalid Suspicious Parameters type.", nameof(param));
            }
        }
    }
}
