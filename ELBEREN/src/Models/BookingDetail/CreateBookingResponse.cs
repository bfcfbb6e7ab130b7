/*
 * The booking record returned after a booking is created. It holds identifiers, text fields,
 * status, local and UTC start and end times, booking items, state flags and an integer error code.
 */
using System;
using System.Collections.Generic;

namespace ELBEREN.Models.BookingDetail
{
    public class CreateBookingResponse
    {
        public string BookingId { get; set; }

        public string DepartmentId { get; set; }

        public string ReferenceNumber { get; set; }

        public string Title { get; set; }

        public string Notes { get; set; }

        public string SpecialRequest { get; set; }

        public string BookerId { get; set; }

        public string BookingStatus { get; set; }

        public string BookingType { get; set; }

        public string CreatedBy { get; set; }

        /// <summary>
        /// ModifiedBy, ModifiedOn and ModifiedOnGMT are typed object, so they accept whatever value
        /// deserialization yields, with no date or string type enforced.
        /// </summary>
        public object ModifiedBy { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public DateTime StartTimeUTC { get; set; }

        public DateTime EndTimeUTC { get; set; }

        public bool IsConfirmed { get; set; }

        public DateTime CreatedOn { get; set; }

        public DateTime CreatedOnGMT { get; set; }

        public object ModifiedOn { get; set; }

        public object ModifiedOnGMT { get; set; }

        public bool IsDirty { get; set; }

        public List<BookingItem> BookingItems { get; set; }

        public bool IsValid { get; set; }

        public bool IsNew { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsCancelled { get; set; }

        public bool IsSaveSuccess { get; set; }
        
        public int ErrorCode { get; set; }
    }
}
