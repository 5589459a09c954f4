/*
 * Brand entity whose ToString reports its type name, ID, Name and IsNew flag for log output.
 */
using System;

namespace PrisaZa.BriteFen.Objects.Locations
{
    public class Brand : DBObject
    {
        public override string ToString()
        {
            return String.Format("[{0}: ID={1}, Name={2}, IsNew={3}]", GetType().Name, ID, Name, IsNew);
        }
    }
}
