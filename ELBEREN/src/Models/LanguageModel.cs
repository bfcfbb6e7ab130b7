/*
 * Pairs a country id with a display name for language choices.
 */
namespace ELBEREN.Models
{
    public class LanguageModel
    {
        public string CountryId { get; set; }
        public string DisplayName { get; set; }
    }
}
