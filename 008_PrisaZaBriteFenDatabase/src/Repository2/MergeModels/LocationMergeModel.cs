/*
 * Row shape linking a location's ID and GUID to its brand and identification text.
 */
using System;

namespace PrisaZa.BriteFen.Database.Repository2.MergeModels
{
    public class LocationMergeModel
    {
        public long LocationID { get; set; }
        public Guid LocationGUID { get; set; }
        public long BrandID { get; set; }
        public string Identification { get; set; }
    }
}
