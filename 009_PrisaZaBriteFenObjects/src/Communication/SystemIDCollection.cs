/*
 * Pairs a location ID with a system ID as a DBObject.
 */
namespace PrisaZa.BriteFen.Objects.Communication
{
    public class SystemIDCollection : DBObject
    {
        public long LocationID { get; set; }
        public long SystemID { get; set; }
    }
}
