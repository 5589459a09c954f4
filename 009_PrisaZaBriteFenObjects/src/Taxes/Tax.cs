/*
 * Named tax entity whose ToString leaves out DisplayAs; DEFAULT_NAME holds the name GENERAL.
 */
namespace PrisaZa.BriteFen.Objects.Taxes
{
    public class Tax : DBObject
    {
        public const string DEFAULT_NAME = "GENERAL";

        public override string ToString()
        {
            return $"[{GetType().Name}: ID={ID}, Name={Name}, IsNew={IsNew}]";
        }
    }
}
