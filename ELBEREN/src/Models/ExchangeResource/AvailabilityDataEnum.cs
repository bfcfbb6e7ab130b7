/*
 * Kinds of availability data: free/busy, suggestions, both, or None.
 */
namespace ELBEREN.Models.ExchangeResource
{
    public enum AvailabilityDataEnum
    {
        None = 0,
        FreeBusy = 1,
        FreeBusyAndSuggestions = 2,
        Suggestions = 3
    }
}
