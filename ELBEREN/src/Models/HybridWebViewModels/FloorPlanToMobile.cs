/*
 * Carries one booking's setup as a single object: property, area, resource, layout and type ids, a
 * start and end time, a cover count, status values, two attendee collections and several display
 * flags; Shared keeps one instance in its FloorPlanToMobile property.
 */
using ELBEREN.Models.Booking;
using System;
using System.Collections.Generic;

namespace ELBEREN.Models.HybridWebViewModels
{
    public class FloorPlanToMobile
    {
        public string Title { get; set; }
        public string PropertyId { get; set; }
        public string ResourceId { get; set; }
        public DateTime StartDatetime { get; set; }
        public DateTime EndDatetime { get; set; }
        public int Covers { get; set; }
        public string AreaId { get; set; }
        public string LayoutId { get; set; }
        public string BookingItemStatusId { get; set; }
        public string PrimaryLocationId { get; set; }
        public string BookingStatus { get; set; }
        public string BookingType { get; set; }
        public string UITypeId { get; set; }
        public string ResourceTypeId { get; set; }
        /// <summary>
        /// Two attendee sets sit side by side, an Attendee array and a SelectedAttendeesList list,
        /// and nothing in the class keeps them in step.
        /// </summary>
        public Attendee[] AttendeesList { get; set; }
        public List<SelectedAttendeesList> FPAttendees { get; set; }
        public string AreaName { get; set; }
        public string PropertyName { get; set; }
        public bool IsDesk { get; set; }
        public string LayoutSearchId { get; set; }
        public bool AllowParticipants { get; set; }
        public bool Service { get; set; }
        public bool IsHideExternalVisitor { get; set; }


    }
}
