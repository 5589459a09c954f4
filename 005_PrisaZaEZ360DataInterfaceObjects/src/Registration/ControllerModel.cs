/*
 * Controller model by id, name and display name, with audit fields where only the modification
 * pair is nullable.
 */
using PrisaZa.EZ360DataInterface.Objects.Registration.TableTypes;

namespace PrisaZa.EZ360DataInterface.Objects.Registration
{
    public class ControllerModel
    {
        public long ModelId { get; set; }
        public string Name { get; set; }
        public string DisplayAs { get; set; }

        public long CreatedBy { get; set; }
        public long? ModifiedBy { get; set; }
        public System.DateTime CreatedOn { get; set; }
        public System.DateTime? ModifiedOn { get; set; }
    }
}
