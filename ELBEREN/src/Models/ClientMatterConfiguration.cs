/*
 * Configures the client-matter feature: whether it and its lookup are on, its label, magnifier
 * search, booking title population, and a label for each of the five fields. Each field then has
 * three flags: visible in search results, visible on the booking, and mandatory when lookup is
 * disabled. Who last modified the configuration, and when, close the class.
 */
using System;

namespace ELBEREN.Models
{
    public class ClientMatterConfiguration
    {
        public int Id { get; set; }

        /// <summary>
        /// FeatureEnabled and LookupEnabled are separate switches; this class does not make one
        /// depend on the other.
        /// </summary>
        public bool FeatureEnabled { get; set; }

        public string FeatureLabel { get; set; }

        public bool LookupEnabled { get; set; }

        public bool MagnifierGlassSearch { get; set; }

        public bool PopulateBookingTitle { get; set; }

        public string ClientNoLabel { get; set; }

        public string ClientNameLabel { get; set; }

        public string MatterNoLabel { get; set; }

        public string MatterNameLabel { get; set; }

        public string SpareFieldLabel { get; set; }

        public bool IsClientNoVisibleOnSearch { get; set; }

        public bool IsClientNameVisibleOnSearch { get; set; }

        public bool IsMatterNoVisibleOnSearch { get; set; }

        public bool IsMatterNameVisibleOnSearch { get; set; }

        public bool IsSpareFieldVisibleOnSearch { get; set; }

        public bool IsClientNoVisibleOnBooking { get; set; }

        public bool IsClientNameVisibleOnBooking { get; set; }

        public bool IsMatterNoVisibleOnBooking { get; set; }

        public bool IsMatterNameVisibleOnBooking { get; set; }

        public bool IsSpareFieldVisibleOnBooking { get; set; }

        public bool IsClientNoMandatoryOnLookupDisabled { get; set; }

        public bool IsClientNameMandatoryOnLookupDisabled { get; set; }

        public bool IsMatterNoMandatoryOnLookupDisabled { get; set; }

        public bool IsMatterNameMandatoryOnLookupDisabled { get; set; }

        public bool IsSpareFieldMandatoryOnLookupDisabled { get; set; }

        public DateTime? ModifiedOn { get; set; }

        public string ModifiedBy { get; set; }
    }
}
