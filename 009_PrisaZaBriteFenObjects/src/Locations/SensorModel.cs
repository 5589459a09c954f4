/*
 * Sensor model entity whose ToString reports its type name, ID, Name and IsNew flag.
 */
using System;

namespace PrisaZa.BriteFen.Objects.Locations
{
    public class SensorModel : DBObject
    {
        public override string ToString()
        {
            return String.Format("[{0}: ID={1}, Name={2}, IsNew={3}]", GetType().Name, ID, Name, IsNew);
        }
    }
}
