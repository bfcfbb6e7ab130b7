/*
 * Maps resource ids to a flag as a list of pairs, so the same id can appear twice.
 */
using System.Collections.Generic;

namespace ELBEREN.Models.Booking
{
    public class InventoryResponse
    {
        public IList<KeyValuePair<string, bool>> AvailableResourceIds { get; set; }
    }
}
