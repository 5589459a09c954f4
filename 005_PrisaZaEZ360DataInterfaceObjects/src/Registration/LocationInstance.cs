/*
 * Groups a location with its controllers.
 */
using PrisaZa.EZ360DataInterface.Objects.Registration.TableTypes;
using Newtonsoft.Json;
using System.Collections.Generic;
using PrisaZa.EZ360DataInterface.Objects.ExternalIntegrations;

namespace PrisaZa.EZ360DataInterface.Objects.Registration
{
    public class LocationInstance
    {
        public Location Location { get; set; }
        public IList<Controller> Controllers { get; set; }

        /// <summary>
        /// Starts Controllers as an empty list, so adding controllers needs no null check unless
        /// the setter replaces it.
        /// </summary>
        public LocationInstance()
        {
            this.Controllers = new List<Controller>();
        }
    }
}
