/*
 * Holds a controller record: keys for itself, its location and its model, naming and
 * identification text, a synchronization key and flag, status, interface URL, GUID, two optional
 * ports and audit fields.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Registration
{

    public class Controller
    {
        public Nullable<long> ControllerID { get; set; }

        public Nullable<long> LocationID { get; set; }

        /// <summary>
        /// ModelID is the only non-nullable key, so it reads 0 when unset.
        /// </summary>
        public long ModelID { get; set; }

        public string Name { get; set; }

        public string DisplayAs { get; set; }

        public string Identification { get; set; }

        public Nullable<long> SynchronizationID { get; set; }

        public bool IsSynchronized { get; set; }

        /// <summary>
        /// Nullable&lt;char&gt; here, unlike the plain char status of Brand, so "no status" can be
        /// told apart from '\0'.
        /// </summary>
        public Nullable<char> Status { get; set; }

        public string ControllerInterfaceURL { get; set; }

        public Nullable<System.Guid> ControllerGUID { get; set; }

        public Nullable<int> VSWebSocketPort { get; set; }

        public Nullable<int> VSTCPPort { get; set; }

        public Nullable<DateTime> CreatedOn { get; set; }

        public Nullable<long> CreatedBy { get; set; }

        public Nullable<DateTime> ModifiedOn { get; set; }

        public Nullable<long> ModifiedBy { get; set; }
    }
}
