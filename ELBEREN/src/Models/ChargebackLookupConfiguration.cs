/*
 * Holds four flags: whether any booking type, and whether a specific booking type, is configured
 * for client-matter or for code lookup.
 */
namespace ELBEREN.Models
{
    public class ChargebackLookupConfiguration
    {
        public bool IsAnyBookingTypeConfiguredForClientMatter { get; set; }
        public bool IsAnyBookingTypeConfiguredForCodeLookup { get; set; }
        public bool IsBookingTypeConfiguredForClientMatter { get; set; }
        public bool IsBookingTypeConfiguredForCodeLookup { get; set; }
    }
}
