/*
 * Holds the result of a scan: booking identifiers and times, a message, an int response type and
 * the scanned resource as a ResourceLite.
 */
using System;

namespace ELBEREN.Models.Scan
{
    public class ScanResponse
    {
        public string BookingId { get; set; }
        public string BookingItemId { get; set; }
        public string ReferenceNumber { get; set; }
        public string ScanCode { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? FinishTime { get; set; }
        public DateTime? CheckInTime { get; set; }
        public string Message { get; set; }
        public string CreatedBy { get; set; }
        public int BookingResponseType { get; set; }
        public ResourceLite ResourceLite { get; set; }
        public int ResourceAvailableForNextMinutes { get; set; }
        /// <summary>
        /// Not nullable, so when unset it holds DateTime.MinValue rather than null, unlike the
        /// times above.
        /// </summary>
        public DateTime AvailableUptoDateTime { get; set; }

    }
}
