/*
 * Holds the service details of one controller: version, URL address, external and internal IP
 * text, and a nullable AliveOn time, keyed by a non-nullable service ID.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Registration
{
    public class ControlCenterDetail
    {

        public long ControllerServiceID { get; set; }

        public Nullable<long> ControllerID { get; set; }

        public Nullable<long> LocationID { get; set; }

        public string Version { get; set; }

        public string URLAddress { get; set; }

        public string ExternalIP { get; set; }

        public string InternalIP { get; set; }

        public Nullable<DateTime> AliveOn { get; set; }
    }
}
