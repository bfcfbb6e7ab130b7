/*
 * Groups booking-rule settings as public fields: weekend days, limits on booking hours and on
 * current-day or future bookings, cover-count checks, and a switch for zero-quantity add-ons. The
 * three single weekend-day fields and the WeekEnds list are separate values, and nothing in this
 * class keeps them in step.
 */
using System;
using System.Collections.Generic;

namespace ELBEREN.Models
{
    public class BRESetting
    {
        public bool Allowed0QuantityAddon;

        #region  WeekendSection

        public DayOfWeek WeekEndStartDay;

        public DayOfWeek WeekEndDay1;

        public DayOfWeek WeekEndDay2;

        public DayOfWeek WeekStartDay;

        #endregion

        #region Restrict Booking Section

        public bool RestrictBookingHrs;

        public TimeSpan BusinessStartTime;

        public TimeSpan BusinessEndTime;

        public int ExtendedHrs;

        public bool CurrentDayBookingOnly;

        public TimeSpan CurrentDayStartTime;

        public TimeSpan CurrentDayEndTime;

        public bool FutureBookingRestriction;

        public int FutureBookingDays;

        public bool RestrictBookingOnWeekEndsHoliday;

        #endregion

        #region Max Covers Section

        public bool NotMoreThanCovers;

        public bool WarnIfMoreThanCovers;

        #endregion


        /// <summary>
        /// Stored apart from the FutureBookingRestriction flag and FutureBookingDays count above;
        /// nothing here derives one from the other.
        /// </summary>
        public List<Setting> FutureBookingRestrictionList;

        public List<DayOfWeek> WeekEnds;
    }


}
