/*
 * Link row pairing an organization id with a location id.
 */
namespace PrisaZa.EZ360DataInterface.Objects.Registration
{
    public class OrganizationLocation
    {
        public long OrganizationID { get; set; }
        public long LocationID { get; set; }
    }
}
