/*
 * Register database row extended with its RegisterModel as a nested object.
 */
using PrisaZa.EZ360DataInterface.Objects.Registration.TableTypes;

namespace PrisaZa.EZ360DataInterface.Objects.Registration
{
    public class Register : RegisterDatabaseModel
    {
        public RegisterModel Model { get; set; }
    }
}
