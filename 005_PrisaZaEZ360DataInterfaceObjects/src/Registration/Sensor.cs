/*
 * Sensor is its database row type unchanged, under the registration namespace.
 */
using PrisaZa.EZ360DataInterface.Objects.Registration.TableTypes;

namespace PrisaZa.EZ360DataInterface.Objects.Registration
{
    public class Sensor : SensorDatabaseModel
    {
    }
}
