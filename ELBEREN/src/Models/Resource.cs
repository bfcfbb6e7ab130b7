/*
 * Holds the bookable resource model that a booking screen binds to, along with plain request,
 * response and search data classes for resource types, role groups, favourites, daily status,
 * users and settings. Most of the logic is in the Resource time setters. Each one adds its
 * TimeSpan to BookingDate and converts the result between the user's time zone and the property's
 * time zone. The conversion goes through the platform IDeviceInfoService resolved by
 * DependencyService, and the zones and flags are read from the shared Shared.Instance state.
 * BookingDate must therefore be set before StartTime, EndTime or ReverseEndTime. Each setter also
 * raises change notifications for the display strings it rewrites.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ELBEREN.Contracts;
using ELBEREN.Utilities;
using Xamarin.Forms;

namespace ELBEREN.Models
{
    /// <summary>
    /// A bindable view model for one resource. Label texts come from GeneralConstants. Time setters
    /// keep the formatted start and end strings and the property-local time strings up to date.
    /// </summary>
    public class Resource : BaseViewModel
    {
        public string ResourceDetailsTitleText => GeneralConstants.CAP_INFORMATION;
        /// <summary>
        /// Prefixes two asterisks to the authorisation notice text.
        /// </summary>
        public string ResourceReqAuthText => "**" + GeneralConstants.RESOURCE_REQ_AUTH;
        public string OverviewText => GeneralConstants.OVERVIEW;
        public string FeaturesText => GeneralConstants.FEATURES;
        public string AddServicesText => GeneralConstants.CAP_ADD_SERVICES;
        public string ContinueText => GeneralConstants.CAP_CONTINUE;
        public string AttendeesText => GeneralConstants.ATTENDEES.ToUpper();
        /// <summary>
        /// Reads Capacity rather than MaxCapacity, so a missing or zero maximum shows as 1. For
        /// example, with MaxCapacity null the text ends in ": 1".
        /// </summary>
        public string CapacityText => GeneralConstants.CAPACITY + ": " + Capacity;
        public string BookText => GeneralConstants.BOOK;
        /// <summary>
        /// Builds a per-culture details heading from ResourceTypeLabel, matching on the user's
        /// LanguagePreference lowercased, so "FR-FR" and "fr-fr" choose the same branch. Cultures
        /// not listed fall to the default, which appends "S" to the label.
        /// </summary>
        private string GetDetailsTitle()
        {
            // LanguagePreference must be non-null here, since ToLower is called on it directly.
            string culture = Shared.Instance.User.LanguagePreference.ToLower();
            return culture switch
            {
                "fr-fr" => GeneralConstants.CAP_DETAILS + " DES " + ResourceTypeLabel,
                "es-es" => GeneralConstants.CAP_DETAILS + " DE LA " + ResourceTypeLabel,
                "pl-pl" => Shared.Instance.IsRoom ? ResourceTypeLabel.TrimEnd(ResourceTypeLabel[^1]) + "A - " + GeneralConstants.CAP_DETAILS : ResourceTypeLabel.TrimEnd(ResourceTypeLabel[^1]) + "O - " + GeneralConstants.CAP_DETAILS,
                "fr-ca" => GeneralConstants.CAP_DETAILS + " " + ResourceTypeLabel,
                "de-at" => ResourceTypeLabel.ToLower() == "schreibtisch" ? GeneralConstants.CAP_DETAILS + " " + ResourceTypeLabel : "Raumdetails",
                "de-de" => ResourceTypeLabel.ToLower() == "schreibtisch" ? GeneralConstants.CAP_DETAILS + " " + ResourceTypeLabel : "Raumdetails",
                "de-ch" => ResourceTypeLabel.ToLower() == "schreibtisch" ? GeneralConstants.CAP_DETAILS + " " + ResourceTypeLabel : "Raumdetails",
                "it-it" => ResourceTypeLabel.ToLower() == "camera" ? GeneralConstants.CAP_DETAILS + " SALE" : GeneralConstants.CAP_DETAILS + " " + ResourceTypeLabel,
                "it-ch" => ResourceTypeLabel.ToLower() == "camera" ? GeneralConstants.CAP_DETAILS + " SALE" : GeneralConstants.CAP_DETAILS + " " + ResourceTypeLabel,
                _ => GeneralConstants.CAP_DETAILS + " " + ResourceTypeLabel + "S",
            };
        }
        public string ResourceId { get; set; }
        public string ResourceName { get; set; }
        public string PropertyName { get; set; }
        /// <summary>
        /// The getter writes back "1" into MaxCapacity when it is null or "0", so reading Capacity
        /// changes MaxCapacity for later readers.
        /// </summary>
        public string Capacity
        {
            get
            {
                if (MaxCapacity == "0" || MaxCapacity == null)
                {
                    MaxCapacity = "1";
                }
                return MaxCapacity;
            }
        }
        public string MaxCapacity { get; set; }
        public virtual string ResourceDescription { get; set; }
        public string ImageFileUrl { get; set; }
        public string PropertyId { get; set; }
        public string AreaId { get; set; }
        public string Floor { get; set; }
        public List<FeatureIcon> FeatureIcons { get; set; }
        public bool IsRequireAuth { get; set; }
        /// <summary>
        /// A private auto-property backing StartTimeUpdated, whose setter raises a change
        /// notification for binding.
        /// </summary>
        private string _startTimeUpdated { get; set; }
        public string StartTimeUpdated
        {
            get => _startTimeUpdated;
            set { _startTimeUpdated = value; OnPropertyChanged(nameof(StartTimeUpdated)); }
        }

        private string _endTimeUpdated { get; set; }
        public string EndTimeUpdated
        {
            get => _endTimeUpdated;
            set { _endTimeUpdated = value; OnPropertyChanged(nameof(EndTimeUpdated)); }
        }

        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }

        private TimeSpan _startTime;
        /// <summary>
        /// Setting the start time refreshes StartTimeUpdated and the property-local start text.
        /// BookingDate must already hold the booking day, because the new value is added to it.
        /// </summary>
        public TimeSpan StartTime
        {
            get => _startTime;
            set
            {
                _startTime = value;
                // When no available resource is selected, the formatted start is built from a zero
                // TimeSpan instead of the chosen start.
                if (Shared.Instance.AvailableResourceSelected)
                    StartTimeUpdated = GetTime(StartDateTime, StartTime);
                else
                    StartTimeUpdated = GetTime(StartDateTime, new TimeSpan(0, 0, 0));
                var dateTimeUpdated = BookingDate.Add(StartTime);
                // The booking-day start is marked Unspecified so the conversion treats it as
                // wall-clock time in the user's zone, not as device-local or UTC.
                var startTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(dateTimeUpdated, DateTimeKind.Unspecified), Shared.Instance.UserSpecificTimeZoneInfo);
                if (Shared.Instance.TimeZone != null)
                {
                    // Converts the UTC start into the property's TimeZone. The local-time text is
                    // only written when that zone is set.
                    var (localTime, _) = DependencyService.Get<IDeviceInfoService>().GetLocalTime(startTime, Shared.Instance.TimeZone);
                    // The property-local time is shown only when the user's zone differs from the
                    // property's. When they match it is cleared to an empty string, so the same
                    // time is not shown twice. The format follows Is24HourFormat, for example
                    // 14:05 versus 02:05 PM.
                    SelectedPropertyLocalTimeText = Shared.Instance.UserSpecificTimeZone != Shared.Instance.TimeZone ? Shared.Instance.Is24HourFormat ? localTime.ToString("HH:mm") : localTime.ToString("hh:mm tt") : "";
                }
                OnPropertyChanged(nameof(StartTime));
            }
        }

        private string _localTimeText;
        public string SelectedPropertyLocalTimeText
        {
            get => _localTimeText;
            set { _localTimeText = value; OnPropertyChanged(nameof(SelectedPropertyLocalTimeText)); }
        }

        private string _localTimeEndText;
        public string SelectedPropertyLocalTimeEndText
        {
            get => _localTimeEndText;
            set { _localTimeEndText = value; OnPropertyChanged(nameof(SelectedPropertyLocalTimeEndText)); }
        }

        private TimeSpan _reverseEndTime;
        /// <summary>
        /// Works in the opposite direction to EndTime. The value is read as wall-clock time in
        /// SelectedPropertyTimeZone, converted to UTC, then shown in the user's zone through
        /// EndTimeUpdated.
        /// </summary>
        public TimeSpan ReverseEndTime
        {
            get => _reverseEndTime;
            set
            {
                _reverseEndTime = value;
                var endTimeFromValue = BookingDate.Add(_reverseEndTime);
                // Results outside the DateTime range go to the else branch, which clamps the span
                // to the booking day's edges.
                if (endTimeFromValue >= DateTime.MinValue && endTimeFromValue <= DateTime.MaxValue)
                {
                    var endTimeFrom = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(endTimeFromValue, DateTimeKind.Unspecified), Shared.Instance.SelectedPropertyTimeZone);
                    var (localTime, _) = DependencyService.Get<IDeviceInfoService>().GetLocalTime(endTimeFrom, Shared.Instance.UserSpecificTimeZone);

                    if (Shared.Instance.TimeZone != null)
                    {
                        // The property-local end text is the unconverted booking-day value, since
                        // that value is already in the property's zone.
                        SelectedPropertyLocalTimeEndText = Shared.Instance.Is24HourFormat ? endTimeFromValue.ToString("HH:mm") : endTimeFromValue.ToString("hh:mm tt");
                    }
                    // The time converted into the user's zone is formatted both when the user and
                    // property zones differ and when they match.
                    EndTimeUpdated = Shared.Instance.UserSpecificTimeZone != Shared.Instance.TimeZone ? Shared.Instance.Is24HourFormat ? localTime.ToString("HH:mm") : localTime.ToString("hh:mm tt") : Shared.Instance.UserSpecificTimeZone == Shared.Instance.TimeZone ? Shared.Instance.Is24HourFormat ? localTime.ToString("HH:mm") : localTime.ToString("hh:mm tt") : "";
                }
                else
                {
                    // Clamps a positive span to run up to the next midnight, and any other span
                    // back to the booking day's midnight. For example, with BookingDate at 09:30 a
                    // positive value becomes 14:30, ending at 00:00 of the next day, while a
                    // negative one becomes -09:30.
                    _reverseEndTime = _reverseEndTime > TimeSpan.Zero ? BookingDate.Date.AddDays(1) - BookingDate : BookingDate.Date - BookingDate;
                    endTimeFromValue = BookingDate.Add(_reverseEndTime);
                    var endTimeFrom = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(endTimeFromValue, DateTimeKind.Unspecified), Shared.Instance.SelectedPropertyTimeZone);
                    var (localTime, _) = DependencyService.Get<IDeviceInfoService>().GetLocalTime(endTimeFrom, Shared.Instance.UserSpecificTimeZone);

                    if (Shared.Instance.TimeZone != null)
                    {
                        SelectedPropertyLocalTimeEndText = Shared.Instance.Is24HourFormat ? endTimeFromValue.ToString("HH:mm") : endTimeFromValue.ToString("hh:mm tt");
                    }
                    EndTimeUpdated = Shared.Instance.UserSpecificTimeZone != Shared.Instance.TimeZone ? Shared.Instance.Is24HourFormat ? localTime.ToString("HH:mm") : localTime.ToString("hh:mm tt") : Shared.Instance.UserSpecificTimeZone == Shared.Instance.TimeZone ? Shared.Instance.Is24HourFormat ? localTime.ToString("HH:mm") : localTime.ToString("hh:mm tt") : "";
                }
                OnPropertyChanged(nameof(ReverseEndTime));
            }
        }

        private TimeSpan _endTime;
        /// <summary>
        /// Setting the end time converts BookingDate plus the span from the user's zone to UTC and
        /// then into the property's TimeZone. It sets the property-local end text and
        /// EndTimeUpdated, and raises EndTime in both branches.
        /// </summary>
        public TimeSpan EndTime
        {
            get => _endTime;
            set
            {
                _endTime = value;
                var endTimeValue = BookingDate.Add(_endTime);
                if (endTimeValue >= DateTime.MinValue && endTimeValue <= DateTime.MaxValue)
                {
                    var endTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(endTimeValue, DateTimeKind.Unspecified), Shared.Instance.UserSpecificTimeZoneInfo);
                    if (Shared.Instance.TimeZone != null)
                    {
                        // Inside this block TimeZone is non-null, so the conversion uses the
                        // property's TimeZone.
                        var (localTime, _) = Shared.Instance.TimeZone != null ? DependencyService.Get<IDeviceInfoService>().GetLocalTime(endTime, Shared.Instance.TimeZone) : DependencyService.Get<IDeviceInfoService>().GetLocalTime(endTime, Shared.Instance.UserSpecificTimeZone);
                        // As with the start, the converted end is shown only when the user and
                        // property zones differ, and is otherwise cleared.
                        SelectedPropertyLocalTimeEndText = Shared.Instance.UserSpecificTimeZone != Shared.Instance.TimeZone ? Shared.Instance.Is24HourFormat ? localTime.ToString("HH:mm") : localTime.ToString("hh:mm tt") : "";
                        if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                        {
                            // System.Version parses dotted numeric strings, and a malformed
                            // WebAppVersion throws a FormatException here. When the server version
                            // is at or above the constant's version, the earlier text is replaced:
                            // the time is then shown only when the zones match and cleared when
                            // they differ.
                            var serverversion = new System.Version(Shared.Instance.WebAppVersion);
                            var version = new System.Version(GeneralConstants.AppVersion_V9100);
                            if (serverversion >= version)
                            {
                                SelectedPropertyLocalTimeEndText = Shared.Instance.UserSpecificTimeZone == Shared.Instance.TimeZone ? Shared.Instance.Is24HourFormat ? localTime.ToString("HH:mm") : localTime.ToString("hh:mm tt") : "";
                            }
                        }
                    }

                    // Without a selected available resource, the formatted end is built from a
                    // zero TimeSpan, mirroring the start setter.
                    if (Shared.Instance.AvailableResourceSelected)
                        EndTimeUpdated = GetTime(EndDateTime, EndTime);
                    else
                        EndTimeUpdated = GetTime(EndDateTime, new TimeSpan(0, 0, 0));
                    OnPropertyChanged(nameof(EndTime));
                }
                else
                {
                    // The same clamp as ReverseEndTime: a positive span runs to the next midnight,
                    // anything else to the booking day's midnight. The rest of this branch repeats
                    // the in-range path with the clamped value.
                    _endTime = _endTime > TimeSpan.Zero ? BookingDate.Date.AddDays(1) - BookingDate : BookingDate.Date - BookingDate;
                    endTimeValue = BookingDate.Add(_endTime);
                    var endTime = DependencyService.Get<IDeviceInfoService>().ConvertUserSpecificDateToUTC(DateTime.SpecifyKind(endTimeValue, DateTimeKind.Unspecified), Shared.Instance.UserSpecificTimeZoneInfo);
                    if (Shared.Instance.TimeZone != null)
                    {
                        var (localTime, _) = Shared.Instance.TimeZone != null ? DependencyService.Get<IDeviceInfoService>().GetLocalTime(endTime, Shared.Instance.TimeZone) : DependencyService.Get<IDeviceInfoService>().GetLocalTime(endTime, Shared.Instance.UserSpecificTimeZone);
                        SelectedPropertyLocalTimeEndText = Shared.Instance.UserSpecificTimeZone != Shared.Instance.TimeZone ? Shared.Instance.Is24HourFormat ? localTime.ToString("HH:mm") : localTime.ToString("hh:mm tt") : "";
                        if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                        {
                            var serverversion = new System.Version(Shared.Instance.WebAppVersion);
                            var version = new System.Version(GeneralConstants.AppVersion_V9100);
                            if (serverversion >= version)
                            {
                                SelectedPropertyLocalTimeEndText = Shared.Instance.UserSpecificTimeZone == Shared.Instance.TimeZone ? Shared.Instance.Is24HourFormat ? localTime.ToString("HH:mm") : localTime.ToString("hh:mm tt") : "";
                            }
                        }
                    }

                    if (Shared.Instance.AvailableResourceSelected)
                        EndTimeUpdated = GetTime(EndDateTime, EndTime);
                    else
                        EndTimeUpdated = GetTime(EndDateTime, new TimeSpan(0, 0, 0));
                    OnPropertyChanged(nameof(EndTime));
                }
            }
        }
        public int? Setup { get; set; }
        public int? Breakdown { get; set; }
        /// <summary>
        /// The base day that every time setter adds its span to. Changing it later does not
        /// recompute the stored time strings until a time property is set again.
        /// </summary>
        public DateTime BookingDate { get; set; }
        public bool DisplayOnReaderBoard { get; set; }
        public int Interval { get; set; }
        /// <summary>
        /// Joins the floor and the property name, leaving out the floor part when it is blank. For
        /// example, Floor "3" and PropertyName "Main" give "3, Main", while a blank floor gives
        /// just "Main". It is virtual, so derived models can override it.
        /// </summary>
        public virtual string ResourceAddress => (string.IsNullOrWhiteSpace(Floor) ? string.Empty : Floor + ", ") + PropertyName;
        public decimal Price { get; set; }
        public bool AllowCurDayBkngsOnly { get; set; }
        public string ExchangeMailId { get; set; }
        public string ExchangeConfigurationName { get; set; }
        public bool AllowParticipants { get; set; }

        /// <summary>
        /// Backs FavouriteIcon; the setter raises a change notification so a bound image refreshes.
        /// </summary>
        private ImageSource favouriteIcon;
        public ImageSource FavouriteIcon
        {
            get => favouriteIcon;
            set { favouriteIcon = value; OnPropertyChanged(nameof(FavouriteIcon)); }
        }

        private bool isFavouriteIconVisible;
        public bool IsFavouriteIconVisible
        {
            get => isFavouriteIconVisible;
            set { isFavouriteIconVisible = value; OnPropertyChanged(nameof(IsFavouriteIconVisible)); }
        }
    }

    /// <summary>
    /// A lightweight resource entry that implements INotifyPropertyChanged itself instead of using
    /// BaseViewModel. Only DeleteIcon raises notifications; the other properties are plain.
    /// </summary>
    public class ResourceInfobasedonId : INotifyPropertyChanged
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string ResourceTypeName { get; set; }
        public string ResourceTypeId { get; set; }
        public string ResourceId { get; set; }

        private ImageSource deleteIcon;
        public ImageSource DeleteIcon
        {
            get => deleteIcon;
            set
            {
                deleteIcon = value;
                FirePropertyChanged("DeleteIcon");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only if a handler is attached. The null-conditional call makes it
        /// a no-op without subscribers.
        /// </summary>
        protected void FirePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Pairs a page of resources with their blocked timings and a Total count, which is kept
    /// separately from the list's length.
    /// </summary>
    public class ResourceList
    {
        public int Total { get; set; }
        public List<Resource> AllResources { get; set; }
        public List<Booking.BlockedResource> BlockedResourceTimings { get; set; }
    }
    /// <summary>
    /// Resource entries for one property, carrying area and neighbourhood identifiers and whether
    /// favourites are allowed.
    /// </summary>
    public class ResourcelistbasedonPropertyId
    {
        public string ResourceId { get; set; }
        public string AreaId { get; set; }
        public string DisplayName { get; set; }
        public string AreaName { get; set; }
        public string ResourceTypeId { get; set; }
        public string ResourceTypeAttributeId { get; set; }
        public int? NeighbourhoodId { get; set; }
        public bool AllowFavourites { get; set; }
    }
    public class ResourceType
    {
        public string ResourceId { get; set; }
        public string ResourceTypeId { get; set; }
        public string ResourceTypeName { get; set; }
        public string SpaceType { get; set; }
        public string NameByCulture { get; set; }
        public bool IsTimeframeRestrictionActive { get; set; }
        public bool AllowParticipants { get; set; }
        public bool HideExternalVisitor { get; set; }
    }
    public class ResourceTypeAttribute
    {
        public string ResourceTypeAttributeId { get; set; }
        public string AttributeName { get; set; }
        public string AttributeTypeID { get; set; }
    }
    /// <summary>
    /// Request flags for filtering resource types by active state and add-on status, and for
    /// choosing whether attributes and categories are loaded.
    /// </summary>
    public class ResourceTypeRequest
    {
        public bool IsActive { get; set; }
        public bool LoadAttributesAndCategories { get; set; }
        public bool IsAddOn { get; set; }
    }
    public class ResourceTypeRespone
    {
        public string ResourceTypeId { get; set; }
        public string ResourceTypeName { get; set; }
        public string Description { get; set; }
        public bool AllowLayout { get; set; }
        public bool IsAddOn { get; set; }
        public bool IsActive { get; set; }
        public int Version { get; set; }
        public bool AllowParticipants { get; set; }
        public DateTime ModifiedOn { get; set; }
        public bool AllowSearchWebApp { get; set; }
        public bool AllowSearchOutlook { get; set; }
        public string NameByCulture { get; set; }
        public bool HasConfigurations { get; set; }
        public string Name { get; set; }
        public string SpaceType { get; set; }
        public bool IsTimeframeRestrictionActive { get; set; }
        public bool AllowFavourites { get; set; }
    }
    public class RoleResourceGroupRequest
    {
        public string RoleId { get; set; }
    }
    /// <summary>
    /// Links a role to a resource group with an integer Permission and the group's items.
    /// </summary>
    public class RoleResourceGroupResponse
    {
        public string RoleId { get; set; }
        public string ResourceGroupId { get; set; }
        public string RoleResourceGroupId { get; set; }
        public int Permission { get; set; }
        public List<ResourceGroupItemList> ResourceGroupItemList { get; set; }
    }
    public class ResourceGroupItemList
    {
        public string ResourceGroupItemId { get; set; }
        public string ResourceGroupId { get; set; }
        public string ResourceId { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeletedFromDb { get; set; }
        public int Version { get; set; }
        public bool IsNew { get; set; }
    }
    public class RoleUserGroup
    {
        public string UserGroupId { get; set; }
        public string PropertyId { get; set; }
        public string RoleId { get; set; }
        public List<FunctionalityUserGroup> FunctionalityUserGroupList { get; set; }
    }
    public class FunctionalityUserGroup
    {
        public string FunctionalityUserGroupId { get; set; }
        public string FunctionalityId { get; set; }
        public string UserGroupId { get; set; }
    }
    public class RoleUserGroupInput
    {
        public string RoleId { get; set; }
        public string PropertyId { get; set; }
    }
    /// <summary>
    /// StatusRangeEndDate is nullable, so a request can cover either a single StatusDate or a
    /// range.
    /// </summary>
    public class SaveDailyAvailabilityStatusRequest
    {
        public string AppUserId { get; set; }
        public DateTime StatusDate { get; set; }
        public DateTime? StatusRangeEndDate { get; set; }
        public int StatusId { get; set; }
    }
    public class SaveDailyAvailabilityStatusResponse
    {
        public bool Result { get; set; }
    }
    public class SaveFavouriteDefaultCriteriaRequest
    {
        public string AppUserId { get; set; }
        public string DefaultAreaId { get; set; }
        public int DefaultNeighbourhoodId { get; set; }
        public string DefaultRoomResourceTypeId { get; set; }
        public string DefaultDeskResourceTypeId { get; set; }
    }
    public class SaveFavouriteDefaultCriteriaResponse
    {
        public bool Result { get; set; }
    }
    /// <summary>
    /// ResourceIds is a single string, not a list, so several identifiers must be packed into one
    /// value by the caller.
    /// </summary>
    public class SaveFavouriteResourcesRequest
    {
        public string PropertyId { get; set; }
        public string UserFavouritesId { get; set; }
        public int? FavouriteType { get; set; }
        public string ForeignSystemContactId { get; set; }
        public string ResourceIds { get; set; }
    }
    public class SaveFavouriteResourcesResponse
    {
        public string UserFavouritesId { get; set; }
        public string ForeignSystemContactId { get; set; }
        public string PropertyId { get; set; }
        public string ResourceTypeId { get; set; }
        public int Version { get; set; }
        public string ResourceIds { get; set; }
        public int FavouriteType { get; set; }
        public object DepartmentId { get; set; }
        public object AreaId { get; set; }
        public object IsCancelled { get; set; }
        public object IsDeletedfromDb { get; set; }
        public object IsInternal { get; set; }
        public object IsExternal { get; set; }
        public object IsDeliveredAndRetrieved { get; set; }
        public bool IsNew { get; set; }
        public object NeighbourhoodId { get; set; }
    }

    /// <summary>
    /// Search input for finding resources. It holds the chosen property, area, layout, capacity and
    /// time window, plus flags for colleague and any-time searches.
    /// </summary>
    public class SearchCriteria
    {
        public string ResourceTypeId { get; set; }
        public string PropertyId { get; set; }
        public string AreaId { get; set; }
        public string LayoutId { get; set; }
        public string BookingLayoutId { get; set; }
        public string NeighbourhoodId { get; set; }
        public int Capacity { get; set; }
        public DateTime BookingDate { get; set; }
        public bool IsAddOn { get; set; }
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        public string StartTimeUpdated { get; set; }
        public string EndTimeUpdated { get; set; }
        public string PropertyName { get; set; }
        public string AreaName { get; set; }
        public bool IsColleagueSearch { get; set; }
        public string ColleagueName { get; set; }
        public bool IsAnyTimeBooking { get; set; }
        /// <summary>
        /// Joins the area name and the property name, leaving out the area when it is blank. For
        /// example, AreaName "North" and PropertyName "Main" give "North, Main".
        /// </summary>
        public string Address => (string.IsNullOrWhiteSpace(AreaName) ? string.Empty : AreaName + ", ") + PropertyName;
        public bool AllowParticipants { get; set; }
        /// <summary>
        /// DynamicFilters is a public field, not a property, unlike the other members of this
        /// class.
        /// </summary>
        public DynamicFilterCriteria[] DynamicFilters;
    }
    public class SearchExternalUser
    {
        public SelectedAttendeesList[] SearchExtUsers { get; set; }
    }
    public class SelectedAttendeesList
    {
        public string FirstName { get; set; }
        public string Id { get; set; }
        public string UserType { get; set; }
        /// <summary>
        /// Attendees start visible unless a caller sets this to false.
        /// </summary>
        public bool IsVisible { get; set; } = true;
    }
    public class ExternalUsers
    {
        /// <summary>
        /// Visitor entries held as string key and value pairs.
        /// </summary>
        public Dictionary<string, string> dicVisitor { get; set; }
    }
    public class SearchUser
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string AppUserId { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// Returns the display name alone when Email is null or empty; otherwise it appends the
        /// email after a dash. For example, "Ann" with "a@x" gives "Ann - a@x".
        /// </summary>
        public string DisplayValue
        {
            get
            {
                if (string.IsNullOrEmpty(Email))
                {
                    return DisplayName;
                }
                return DisplayName + " - " + Email;
            }
        }
    }
    public class ServerStatus
    {
        public string BuildDate { get; set; }
        public bool IsConnect { get; set; }
        public string WebAppBuildDate { get; set; }
    }
    /// <summary>
    /// A setting value keyed by control identifier and scoped to a resource type.
    /// </summary>
    public class Setting
    {
        public string ControlId { get; set; }
        public string Value { get; set; }
        public string ResourceTypeId { get; set; }
    }
    public class SettingsId
    {
        public string SettingId { get; set; }
    }
}
