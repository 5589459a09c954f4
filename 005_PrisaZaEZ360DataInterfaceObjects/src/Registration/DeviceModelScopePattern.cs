/*
 * Ties a device model to a scope pattern with a priority and a list of scope expressions.
 */
using System.Collections.Generic;

namespace PrisaZa.EZ360DataInterface.Objects.Registration
{
    public class DeviceModelScopePattern
    {
        public long ModelID { get; set; }
        public long PatternID { get; set; }
        public long Priority { get; set; }

        public IList<DeviceScopeExpression> Expressions { get; set; }

        /// <summary>
        /// Starts Expressions as an empty list so callers can add to it at once.
        /// </summary>
        public DeviceModelScopePattern()
        {
            this.Expressions = new List<DeviceScopeExpression>();
        }

    }
}
