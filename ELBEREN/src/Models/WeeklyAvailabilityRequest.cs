/*
 * Pairs a user id with a start date for a weekly availability request.
 */
using System;

namespace ELBEREN.Models
{
    public class WeeklyAvailabilityRequest
    {
        public string AppUserId { get; set; }
        public DateTime StartDate { get; set; }
    }
}
