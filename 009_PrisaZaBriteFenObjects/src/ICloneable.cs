using PrisaZa.BriteFen.Objects.Transactions;
namespace PrisaZa.BriteFen.Objects
{
    /// <summary>
    /// Clone interface for all EZ360 cloneable objects
    /// </summary>
    /// <typeparam name="T">Type to be cloned</typeparam>
    public interface ICloneable<T> where T : ICloneable<T>
    {
        /// <summary>
        /// Clones the object as new object
        /// </summary>
        /// <param name="t">Transaction to be attached to clone. If null, the clone will get this transaction</param>
        /// <returns>New object</returns>
        T Clone(Transaction t);

        /// <summary>
        /// Clone the object as new negative object
        /// </summary>
        /// <param name="t">Transaction to be attached to clone. If null, the clone will get null</param>
        /// <returns>New object</returns>
        T CloneNegative(Transaction t);
    }
}
