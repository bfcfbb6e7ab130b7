/*
 * Groups resource items under a date heading and a day-of-week label for grouped lists. It
 * inherits ObservableCollection, so adding or removing items raises change notifications to bound
 * views. The constructor copies the given items, and the two labels can be set only there.
 */
using ELBEREN.Models.Booking;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ELBEREN.Models
{
    public class GroupedResourceItem : ObservableCollection<ResourceItem>
    {
        public string StartDateLongFormat { get; private set; }
        public string DayOfWeek { get; private set; }

        public GroupedResourceItem(string startDateLongFormat, string dayOfWeek, IEnumerable<ResourceItem> items) : base(items)
        {
            StartDateLongFormat = startDateLongFormat;
            DayOfWeek = dayOfWeek;
        }
    }
}
