/*
 * Organization record with its customer segment; both named constructors fill Prefix, Name and
 * DisplayAs and set Status to 'A'.
 */
using PrisaZa.EZ360DataInterface.Objects.Registration.TableTypes;

namespace PrisaZa.EZ360DataInterface.Objects.Registration
{
    public class Organization : OrganizationDatabaseModel
    {
        public CustomerSegment CustomerSegment { get; set; }

        public Organization()
        {
        }

        public Organization(string prefix, string name)
        {
            this.Prefix = prefix;
            this.Name = name;
            this.DisplayAs = name;
            this.Status = 'A';
        }

        /// <summary>
        /// With one argument the name also serves as the prefix, so new Organization("X") gives
        /// Prefix, Name and DisplayAs all "X".
        /// </summary>
        public Organization(string name)
        {
            this.Prefix = name;
            this.Name = name;
            this.DisplayAs = name;
            this.Status = 'A';
        }
    }
}
