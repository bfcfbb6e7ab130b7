/*
 * Data shapes for a list of automatic add-ons and the add-ons allowed alongside them. The computed
 * times on AutomaticAddonList take the booking date and the start and end times from the shared
 * search criteria, not from the add-on's own fields. Only the setup and breakdown minutes come
 * from the instance. They are recalculated on every read, so they follow later changes to the
 * search criteria. An end time earlier than the start time is taken to fall on the next day.
 */
using System;
using System.Collections.Generic;

namespace ELBEREN.Models.AutoAddons
{
    public class AutomaticAddonsList
    {
        public List<AutomaticAddonList> AutomaticAddonList { get; set; }
        public List<AllowedAddon> AllowedAddOns { get; set; }
    }
    public class AutomaticAddonList
    {
        public int AutomaticAddonId { get; set; }
        public string AutomaticAddonName { get; set; }
        public bool IsActive { get; set; }
        public decimal Cost { get; set; }
        public string DefaultStartTime { get; set; }
        public bool IsAvailableByRoom { get; set; }
        public bool IsAvailableByLayout { get; set; }
        public string LayoutIds { get; set; }
        public bool IsAvailableByBookingType { get; set; }
        public string BookingTypeIds { get; set; }
        public string ParentResourceId { get; set; }
        public string ResourceId { get; set; }
        public string ResourceTypeId { get; set; }
        public string AddonCategoryId { get; set; }
        /// <summary>
        /// Null setup or breakdown minutes count as zero in the computed times below.
        /// </summary>
        public Nullable<int> SetupMinutes { get; set; }
        public Nullable<int> BreakdownMinutes { get; set; }

        
        public DateTime StartDateTime
        {
            get 
            {
                // Date drops any time part of BookingDate before StartTime is added, so a 09:00
                // start gives 09:00 on the booking day.
                return Shared.Instance.SearchCriteria.BookingDate.Date + Shared.Instance.SearchCriteria.StartTime; 
            }
        }
        public DateTime EndDateTime
        {
            get
            {
                var resultDate = Shared.Instance.SearchCriteria.BookingDate.Date;
                var resultTime = Shared.Instance.SearchCriteria.EndTime;
                // For 22:00 to 01:00, 01:00 is earlier than 22:00, so the end moves to 01:00 on
                // the next day. Equal times stay on the same day.
                if (resultTime < Shared.Instance.SearchCriteria.StartTime)
                {
                    resultDate = resultDate.AddDays(1).Date;
                }
                return resultDate + resultTime;
            }
        }
        public DateTime StartWithSetUpDateTime
        {
            get 
            {
                var resultDate = Shared.Instance.SearchCriteria.BookingDate.Date;
                var resultTime = Shared.Instance.SearchCriteria.StartTime;
                var result = resultDate + resultTime;

                // The minus applies to SetupMinutes first, so null stays null and ?? yields 0.
                // With 30 setup minutes, a 09:00 start becomes 08:30.
                return result.AddMinutes(-SetupMinutes ?? 0);
            }
        }
        public DateTime FinishWithBreakDownDateTime
        {
            get
            {
                var resultDate = Shared.Instance.SearchCriteria.BookingDate.Date;
                var resultTime = Shared.Instance.SearchCriteria.EndTime;
                // Same next-day rule as EndDateTime, then the breakdown minutes are added. For
                // example, 22:00 to 01:00 with 15 minutes ends at 01:15 the next day.
                if (resultTime < Shared.Instance.SearchCriteria.StartTime)
                {
                    resultDate = resultDate.AddDays(1).Date;
                    var result = resultDate + resultTime;
                    return result.AddMinutes(BreakdownMinutes ?? 0);
                }
                else
                {
                    var result = resultDate + resultTime;
                    return result.AddMinutes(BreakdownMinutes ?? 0);
                }                
            }
        }
    }
    public class AllowedAddon
    {
        public string AddOnId { get; set; }
        public string AddOnName { get; set; }
        public bool QuantityByUnit { get; set; }
        public bool DisplayAddonNotificationMsg { get; set; }
        public string AddOnNotificationMsg { get; set; }
        public bool AutoPopulateNotes { get; set; }
        public string Notes { get; set; }
        public double Price { get; set; }
        public bool CheckMax { get; set; }
        public int MaxQuantity { get; set; }
        public int CutOffPeriod { get; set; }
        public string CutOffTime { get; set; }
        public string CutOffTimeUTC { get; set; }
        public bool AddHoursForWeekend { get; set; }
        public int Setup { get; set; }
        public int Breakdown { get; set; }
        public bool IsClientMatterEnabled { get; set; }
        public bool IsCodeLookupEnabled { get; set; }
        public bool AutoPopulateNotesForOutlook { get; set; }
    }
    public class IsResourceAutoAddons
    { 
        public bool Result { get; set; }
    }
}
