/*
 * Registration data for one location: identifiers, naming, time zone values, account and payment
 * state, data-only and video-only flags, country, language and currency codes, audit fields and
 * business day type. It also carries the related Address, Brand, Timezone, CustomerSegment and
 * integration data as nested objects beside their id fields.
 */
using System;
using PrisaZa.EZ360DataInterface.Objects.ExternalIntegrations;
using Newtonsoft.Json;

namespace PrisaZa.EZ360DataInterface.Objects.Registration
{
    public class Location
    {
        public long? LocationID { get; set; }
        public Guid? LocationGUID { get; set; }
        public long? BrandID { get; set; }
        public long? AddressID { get; set; }
        public string Name { get; set; }
        public string DisplayAs { get; set; }
        public string Identification { get; set; }
        /// <summary>
        /// UTC is a non-nullable short, so it reads zero when unset, unlike the nullable
        /// TimezoneID.
        /// </summary>
        public short UTC { get; set; }
        public long? TimezoneID { get; set; }
        
        public long? SynchronizationID { get; set; }
        public string AccountPanelType { get; set; }
        public bool? AccountEnabled { get; set; }
        public long? PaymentStatusID { get; set; }
        public long? CustomerSegmentID { get; set; }
        public bool IsSynchronized { get; set; }

        /// <summary>
        /// Status is a single nullable character rather than a string.
        /// </summary>
        public char? Status { get; set; }
        public bool IsDataOnly { get; set; }
        public bool IsVideoOnly { get; set; }

        public string CountryCode { get; set; }
        public string LanguageCode { get; set; }
        public string CurrencyCode { get; set; }

        
        public DateTime? CreatedOn { get; set; }
        public long? CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public long? ModifiedBy { get; set; }

        public long BusinessDayTypeID { get; set; }
        public String BusinessDayTypeValue { get; set; }

        public Address Address { get; set; }
        public Brand Brand { get; set; }
        public Timezone Timezone { get; set; }
        public CustomerSegment CustomerSegment { get; set; }
        public LocationDataSource IntegrationData { get; set; }
        
    }
}
