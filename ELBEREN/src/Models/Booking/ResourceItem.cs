/*
 * Extends Resource with the booking, schedule, attendee, add-on and floor-plan details of one
 * booked resource. Most members are plain properties. Four are computed from the others: an
 * attendee count, a reference-and-title label, and overrides for the address and the one-line
 * description.
 */
using System;
using System.Collections.Generic;

namespace ELBEREN.Models.Booking
{
    public class ResourceItem : Resource
    {
        public bool IsFirst { get; set; }

        public string AreaName { get; set; }

        public string BookingId { get; set; }

        /// <summary>
        /// BookingitemId and BookingItemId are two separate properties that differ only in letter
        /// case; setting one leaves the other unchanged.
        /// </summary>
        public string BookingitemId { get; set; }

        public string BookingTitle { get; set; }

        public string SpecialNotes { get; set; }

        public string RefrenceNumber { get; set; }

        public string BookingItemId { get; set; }
        public string DayOfWeek { get; set; }

        public long BreakdownTime { get; set; }

        public int ResourceAvailableForNextMinutes { get; set; }

        public DateTime AvailableUptoDateTime { get; set; }

        public DateTime FinishWithBreakDownTime { get; set; }

        public string ScanCode { get; set; }

        public string Notes { get; set; }

        public string PrimaryLocationId { get; set; }

        public string ResourceTypeName { get; set; }

        public long SetupTime { get; set; }

        public DateTime StartWithSetUpTime { get; set; }

        public string Status { get; set; }

        public List<AttendeeItems> Attendees { get; set; }

        public List<AddOn> AddOns { get; set; }

        public int Covers { get; set; }

        /// <summary>
        /// Counts the Attendees list and returns 0 when it is null instead of throwing.
        /// </summary>
        public int ActualAttendeeCount
        {
            get
            {
                if (this.Attendees != null)
                    return this.Attendees.Count;
                else
                    return 0;
            }
        }
        public string BookingTitleWithRefrence
        {
            get
            {
                // Puts the reference before the title, so reference 1234 with title "Board" gives
                // "Ref:1234 - Board".
                return string.Format("Ref:{0} - {1}", RefrenceNumber, BookingTitle);
            }
            // The setter discards any assigned value, so the text always follows RefrenceNumber
            // and BookingTitle.
            set
            { }
        }
        public override string ResourceAddress
        {
            get
            {
                // With AreaName "Floor 2" this gives "Floor 2, " followed by the inherited
                // PropertyName; a blank or whitespace area drops both the prefix and the comma.
                return (string.IsNullOrWhiteSpace(this.AreaName) ? string.Empty : this.AreaName + ", ") + this.PropertyName;
            }
        }

        public override string ResourceDescription
        {
            get
            {
                // A null Notes gives an empty string.
                if (Notes != null)
                {
                    // CRLF pairs become a space first, then any lone LF is removed with no space,
                    // so "a\r\nb" gives "a b" but "a\nb" gives "ab"; removing LF first would leave
                    // a stray CR.
                    return Notes.Replace("\r\n", " ").Replace("\n", "");
                }
                return "";
            }

        }
        public int MeetingStatus { get; set; }

        public bool IsFloorPlanEnabled { get; set; }

        public double FloorPlanXCoordinate { get; set; }

        public double FloorPlanYCoordinate { get; set; }

        public string ResourceTypeId { get; set; }
        public string BookingNotes { get; set; }

        public string StartDateLongFormat { get; set; }

        public string TimeZoneGMT { get; set; }

        public string BookingTypeId { get; set; }

        public string BookingType { get; set; }

        public string BookingStatus { get; set; }

        public string CreatedBy { get; set; }

        public int Multi { get; set; }


        public bool EnableCheckInCheckOut { get; set; }

        public int DefaultCheckInTimeStart { get; set; }

        public int DefaultCheckInTimeEnd { get; set; }

        public DateTime StartWithSetUpTimeUserSpecific { get; set; }
        public DateTime StartWithSetUpPropertyTime { get; set; }

        public DateTime FinishWithBreakDownTimeUserSpecific { get; set; }

        public DateTime FinishWithBreakDownPropertyTime { get; set; }

        public DateTime ForcheckingPastStartDateTime { get; set; }

        public DateTime ForcheckingPastEndDateTime { get; set; }
    }
}
