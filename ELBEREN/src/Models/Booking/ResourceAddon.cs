/*
 * Bindable model for one add-on in a booking flow: it raises PropertyChanged for the values the UI
 * shows and exposes commands that raise and lower its quantity. Its derived start and finish
 * date-times and its selection checks read the booking date, times and capacity from
 * Shared.Instance.SearchCriteria, along with the signed-in user and BRE settings, so that shared
 * state must be filled before an instance is built or selected. Selecting runs a department notice
 * and cutoff checks; a failed check shows an alert on the main thread and sets IsSelected back to
 * false, while a passed one sets a starting quantity and marks the add-on active. Clone copies the
 * object and rebinds the commands to the copy.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace ELBEREN.Models.Booking
{
    public class ResourceAddon : INotifyPropertyChanged
    {
        public string AddOnId { get; set; }

        public string AddOnName { get; set; }

        public bool QuantityByUnit { get; set; }

        public bool DisplayDepartmentNotificationMsg { get; set; }

        public string AddOnNotificationMsg { get; set; }

        /// <summary>
        /// Show starts true, and ActiveStatus starts as "Inactive"; IsSelected switches
        /// ActiveStatus between "Inactive" and "Active".
        /// </summary>
        public bool Show { get; set; } = true;

        public string ActiveStatus { get; set; } = "Inactive";

        public bool AutoPopulateNotes { get; set; }

        public string Notes { get; set; }

        public bool ShowNotesIcon { get; set; }

        public string UserNotes { get; set; }

        public decimal Price { get; set; }

        /// <summary>
        /// CheckMax turns the MaxQuantity limit on for IncreaseQuantity; with it false, quantity
        /// has no upper bound.
        /// </summary>
        public bool CheckMax { get; set; }

        /// <summary>
        /// A MaxQuantity of zero means no limit even when CheckMax is true.
        /// </summary>
        public int MaxQuantity { get; set; }

        /// <summary>
        /// Counted in hours: the selection check adds it to the current time with AddHours.
        /// </summary>
        public int CutOffPeriod { get; set; }

        public int OriginalCutOffPeriod { get; set; }

        public string CutOffTime { get; set; }
        /// <summary>
        /// When not blank it must parse as a TimeSpan, such as "14:30:00", or selecting the add-on
        /// throws from TimeSpan.Parse.
        /// </summary>
        public string CutOffTimeUTC { get; set; }

        public bool AddHoursForWeekend { get; set; }

        /// <summary>
        /// Setup and Breakdown are minutes, since the derived times pass them to AddMinutes; null
        /// counts as zero.
        /// </summary>
        public int? Setup { get; set; }

        public int? Breakdown { get; set; }

        private TimeSpan _startTime;

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged; the constructor
        /// seeds it from the search criteria.
        /// </summary>
        public TimeSpan StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                OnPropertyChanged("StartTime");
            }
        }

        private TimeSpan _endTime;

        public TimeSpan EndTime
        {
            get { return _endTime; }
            set
            {
                _endTime = value;
                OnPropertyChanged("EndTime");
            }
        }

        private bool _showPrice;

        /// <summary>
        /// The setter ignores the assigned value and instead stores the global setting
        /// "Mobile_DisplayAddOnPrice" converted to bool, so any assignment just re-reads that
        /// setting and notifies.
        /// </summary>
        public bool ShowPrice
        {
            get { return _showPrice; }
            set
            {
                _showPrice = System.Convert.ToBoolean(Utilities.AppSettingHelper.GetGlobalSettingValueByKey("Mobile_DisplayAddOnPrice"));
                OnPropertyChanged("ShowPrice");
            }
        }

        /// <summary>
        /// The date part of the booking date plus the search start time; Setup is not applied here.
        /// </summary>
        public DateTime StartDateTime
        {
            get
            {
                var date = Shared.Instance.SearchCriteria.BookingDate.Date;
                var time = Shared.Instance.SearchCriteria.StartTime;
                return date + time;
            }
        }

        /// <summary>
        /// An end time earlier than the start moves to the next day: for a booking on the 10th from
        /// 22:00 to 01:00 this gives 01:00 on the 11th, while 09:00 to 17:00 stays on the 10th.
        /// Equal times stay on the same day.
        /// </summary>
        public DateTime EndDateTime
        {
            get
            {
                var date = Shared.Instance.SearchCriteria.BookingDate.Date;
                var time = Shared.Instance.SearchCriteria.EndTime;
                if (time < Shared.Instance.SearchCriteria.StartTime)
                {
                    var nextDay = date.AddDays(1).Date;
                    return nextDay + time;
                }
                return date + time;
            }
        }

        public DateTime StartWithSetUpDateTime
        {
            get
            {
                var date = Shared.Instance.SearchCriteria.BookingDate.Date;
                var time = Shared.Instance.SearchCriteria.StartTime;
                // The minus applies to the nullable Setup first, and ?? then turns null into 0: a
                // 09:00 start with Setup 30 gives 08:30. Unlike the finish, there is no day
                // rollover here.
                return (date + time).AddMinutes(-this.Setup ?? 0);
            }
        }

        public DateTime FinishWithBreakDownDateTime
        {
            get
            {
                var date = Shared.Instance.SearchCriteria.BookingDate.Date;
                var time = Shared.Instance.SearchCriteria.EndTime;

                // Uses the same next-day rule as EndDateTime and then adds Breakdown: 22:00 to
                // 01:00 with Breakdown 15 gives 01:15 on the following day.
                if (time < Shared.Instance.SearchCriteria.StartTime)
                {
                    var nextDay = date.AddDays(1).Date;
                    return (nextDay + time).AddMinutes(this.Breakdown ?? 0);
                }

                return (date + time).AddMinutes(this.Breakdown ?? 0);
            }
        }
        /// <summary>
        /// ResourceAddon constructor
        /// </summary>
        public ResourceAddon()
        {
            // The commands are bound to this instance's own methods, which is why Clone must
            // rebuild them for the copy.
            QuantityIncreaseCommand = new Xamarin.Forms.Command(IncreaseQuantity);
            QuantityDecreaseCommand = new Xamarin.Forms.Command(DeCreaseQuantity);
            OriginalCutOffPeriod = CutOffPeriod;
            // The assigned value does not matter because the ShowPrice setter reads the global
            // setting itself.
            ShowPrice = Shared.Instance.ShowAddonPrice;
            // Reading SearchCriteria here means Shared.Instance.SearchCriteria must already be set
            // when the object is built.
            StartTime = Shared.Instance.SearchCriteria.StartTime;
            EndTime = Shared.Instance.SearchCriteria.EndTime;
            UserNotes = AutoPopulateNotes ? Notes : string.Empty;
        }

        public string CategoryId { get; set; }
        public string SubCategoryId { get; set; }

        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Returning early means repeated assignments raise no notifications, and setting
                // true again does not re-run the cutoff checks.
                if (_isSelected == value)
                    return;

                _isSelected = value;

                // Deselecting resets quantity to zero, hides the notes icon and marks the add-on
                // inactive; the notifications at the end of the setter then refresh the bound
                // views.
                if (!value)
                {
                    Quantity = 0;
                    ShowNotesIcon = false;
                    ActiveStatus = "Inactive";
                }
                else
                {
                    if (DisplayDepartmentNotificationMsg)
                    {
                        // The alert is queued on the main thread and the setter does not wait for
                        // it, so selection carries on and sets the quantity; if the user cancels
                        // later, assigning false runs the deselect path.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            if (!await Application.Current.MainPage.DisplayAlert(Utilities.MessageConstants.Alert_Heading, AddOnNotificationMsg, Utilities.MessageConstants.Alert_Continue, Utilities.MessageConstants.Alert_Cancel))
                            {
                                IsSelected = false;
                            }
                        });
                    }

                    // Cutoff checks only run for users who cannot override the cutoff.
                    if (!Shared.Instance.User.CanOverrideCutoff)
                    {
                        var currentTime = DateTime.UtcNow;
                        System.Version webVersionNo;
                        // A blank web version leaves currentTime in UTC. A non-blank one must be a
                        // valid version string or System.Version throws; at or above the
                        // configured version the property's time zone is used, and below it the
                        // user's time zone.
                        if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                        {
                            webVersionNo = new System.Version(Shared.Instance.WebAppVersion);
                            System.Version versionFixedUTC = new System.Version(Utilities.GeneralConstants.AppVersion_V9100);
                            if (webVersionNo >= versionFixedUTC)
                            {
                                currentTime = DependencyService.Get<Contracts.IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.SelectedPropertyTimeZoneId).Item1;
                            }
                            else
                            {
                                currentTime = DependencyService.Get<Contracts.IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone).Item1;
                            }
                        }
                        // With a cutoff of 4 hours and a current time of 09:00, a booking starting
                        // at 11:00 is inside the cutoff, because 13:00 is later than 11:00.
                        if (CutOffPeriod > 0)
                        {
                            if (currentTime.AddHours(CutOffPeriod) > (Shared.Instance.SearchCriteria.BookingDate + Shared.Instance.SearchCriteria.StartTime))
                            {
                                // This value is used only in the messages, capped at 48: a cutoff
                                // of 72 is shown as 48.
                                int cutoff = (CutOffPeriod >= 48 ? 48 : CutOffPeriod);
                                // With the 11:00 start above, an end at 14:00 takes this branch
                                // because 13:15 is before 14:00; an end at 13:00 falls to the else
                                // branch. Here the alert and the deselect both run later inside
                                // the callback, so _isSelected stays true until then, and the
                                // return skips the quantity setup and the notifications.
                                if (currentTime.AddHours(CutOffPeriod).AddMinutes(15) < (Shared.Instance.SearchCriteria.BookingDate + Shared.Instance.SearchCriteria.EndTime))
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        var lang = Shared.Instance.User.LanguagePreference.ToLower();
                                        var message = (
                                            Utilities.GeneralConstants.SreviceMessageString1 + this.AddOnName + Utilities.GeneralConstants.SreviceMessageString2 + cutoff.ToString() + Utilities.GeneralConstants.SreviceMessageString3
                                            + Environment.NewLine + Environment.NewLine + this.AddOnName + Utilities.GeneralConstants.SreviceMessageString4 + ((this.OriginalCutOffPeriod * 60) + 15).ToString() + Utilities.GeneralConstants.SreviceMessageString5);
                                        await Application.Current.MainPage.DisplayAlert(Utilities.MessageConstants.Alert_Heading, message, Utilities.MessageConstants.Alert_Ok);
                                        IsSelected = false;
                                    });
                                    return;
                                }
                                else
                                {
                                    // This message differs in its second part: from 48 hours up it
                                    // shows the capped value, and below that it shows CutOffPeriod
                                    // itself.
                                    if (currentTime.AddHours(CutOffPeriod) > (Shared.Instance.SearchCriteria.BookingDate + Shared.Instance.SearchCriteria.StartTime))
                                    {
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            var lang = Shared.Instance.User.LanguagePreference.ToLower();
                                            var message = (
                                                Utilities.GeneralConstants.SreviceMessageString1 + this.AddOnName
                                                    + Utilities.GeneralConstants.SreviceMessageString2
                                                    + cutoff.ToString()
                                                    + Utilities.GeneralConstants.SreviceMessageString3
                                                    + Environment.NewLine
                                                    + Environment.NewLine
                                                    + this.AddOnName + " - "
                                                    + ((CutOffPeriod >= 48) ? Utilities.GeneralConstants.SreviceMessagetwoString1 + cutoff.ToString() + Utilities.GeneralConstants.SreviceMessagetwoString2 : Utilities.GeneralConstants.SreviceMessagetwoString1 + this.CutOffPeriod.ToString() + Utilities.GeneralConstants.SreviceMessagetwoString3));
                                            await Application.Current.MainPage.DisplayAlert(Utilities.MessageConstants.Alert_Heading, message, Utilities.MessageConstants.Alert_Ok);
                                            IsSelected = false;
                                        });
                                    }
                                    // Returning skips the quantity setup and notifications; any
                                    // deselect happens in the queued callback.
                                    return;
                                }
                            }
                        }

                        // A fixed daily cutoff time: bookings for today that start at or after it,
                        // bookings for tomorrow once it has passed, and some weekend bookings are
                        // refused.
                        if (!string.IsNullOrWhiteSpace(CutOffTimeUTC))
                        {
                            var cutoffTimeUTC = TimeSpan.Parse(this.CutOffTimeUTC);
                            var lang = Shared.Instance.User.LanguagePreference.ToLower();
                            // Today's UTC date plus the cutoff time, converted to the user's time
                            // zone; the first case below compares only its time of day.
                            var endTime = DependencyService.Get<Contracts.IDeviceInfoService>().GetLocalTime(DateTime.UtcNow.Date.Add(cutoffTimeUTC), Shared.Instance.UserSpecificTimeZone).Item1;
                            var message = Utilities.GeneralConstants.SreviceMessageString1 + this.AddOnName + Utilities.GeneralConstants.SreviceMessagethreeString1 + Environment.NewLine + Environment.NewLine + this.AddOnName + Utilities.GeneralConstants.SreviceMessagethreeString2 + endTime.TimeOfDay.ToString() + ")";
                            // BookingDate has to carry no time of day to equal currentTime.Date.
                            if (Shared.Instance.SearchCriteria.BookingDate == currentTime.Date)
                            {
                                if (Shared.Instance.SearchCriteria.StartTime >= endTime.TimeOfDay)
                                {
                                    // Unlike the period checks, the deselect runs at once, inside
                                    // this setter, so the deselect path raises its notifications
                                    // before the alert is queued.
                                    IsSelected = false;
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        await Application.Current.MainPage.DisplayAlert(Utilities.MessageConstants.Alert_Heading, message, Utilities.MessageConstants.Alert_Ok);
                                    });
                                    return;
                                }
                            }
                            else if (currentTime > endTime && Shared.Instance.SearchCriteria.BookingDate == currentTime.Date.AddDays(1))
                            {
                                // This case is reached when the booking is for tomorrow and the
                                // current time is past today's cutoff.
                                IsSelected = false;
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await Application.Current.MainPage.DisplayAlert(Utilities.MessageConstants.Alert_Heading, message, Utilities.MessageConstants.Alert_Ok);
                                });
                                return;
                            }
                            else if (AddHoursForWeekend && ((currentTime.Date.DayOfWeek == Shared.Instance.BRESetting.WeekEndStartDay && Shared.Instance.SearchCriteria.BookingDate == Shared.Instance.UserSpecificDateTime.Date.AddDays(3))
                                || (currentTime.Date.DayOfWeek == Shared.Instance.BRESetting.WeekEndDay1 && Shared.Instance.SearchCriteria.BookingDate == Shared.Instance.UserSpecificDateTime.Date.AddDays(2))
                                || (currentTime.Date.DayOfWeek == Shared.Instance.BRESetting.WeekEndDay2 && Shared.Instance.SearchCriteria.BookingDate == Shared.Instance.UserSpecificDateTime.Date.AddDays(1))))
                            {
                                // When AddHoursForWeekend is set, today matching WeekEndStartDay
                                // blocks bookings three days after UserSpecificDateTime,
                                // WeekEndDay1 blocks two days ahead, and WeekEndDay2 blocks one
                                // day ahead.
                                IsSelected = false;
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await Application.Current.MainPage.DisplayAlert(Utilities.MessageConstants.Alert_Heading, message, Utilities.MessageConstants.Alert_Ok);
                                });
                                return;
                            }
                        }
                    }

                    // An add-on sold by unit starts at 1, or at 0 when zero-quantity add-ons are
                    // allowed; any other add-on takes the search capacity, so a capacity of 12
                    // gives 12.
                    Quantity = (QuantityByUnit ? (!Shared.Instance.BRESetting.Allowed0QuantityAddon ? 1 : 0) : Shared.Instance.SearchCriteria.Capacity);
                    ShowNotesIcon = !string.IsNullOrWhiteSpace(Notes);
                    ActiveStatus = "Active";
                }

                // Both the select and deselect paths reach these notifications; the returns in the
                // cutoff checks skip them.
                OnPropertyChanged("Quantity");
                OnPropertyChanged("TotalPrice");
                OnPropertyChanged("IsSelected");
                OnPropertyChanged("ShowNotesIcon");
                OnPropertyChanged("ActiveStatus");
                OnPropertyChanged("ShowPrice");
            }
        }

        /// <summary>
        /// A plain auto-property: setting Quantity directly raises no PropertyChanged, while the
        /// commands and IsSelected notify for it.
        /// </summary>
        public int Quantity { get; set; }
        public Command QuantityIncreaseCommand { get; set; }
        public Command QuantityDecreaseCommand { get; set; }
        /// <summary>
        /// Shows "-" when either the price or the quantity is zero; otherwise the product, so 3 at
        /// 2.50 gives 7.50, formatted with the current culture.
        /// </summary>
        public string TotalPrice
        {
            get
            {
                if (Price == decimal.Zero || Quantity == 0)
                    return "-";
                else
                    return Convert.ToString(Quantity * Price);
            }
        }
        public string BookingitemId { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call makes raising an event with no subscribers do nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        //MemberwiseClone Generate new object but Command Object does not clone so we need to clone that again
        public object Clone()
        {
            // MemberwiseClone is shallow, so the copy shares reference members and the
            // PropertyChanged delegate as they stood, meaning handlers on the source also hear the
            // copy's changes; only the two commands are rebuilt so they change the copy's
            // quantity.
            var obj = this.MemberwiseClone() as ResourceAddon;
            obj.QuantityIncreaseCommand = new Xamarin.Forms.Command(obj.IncreaseQuantity);
            obj.QuantityDecreaseCommand = new Xamarin.Forms.Command(obj.DeCreaseQuantity);
            return obj;
        }

        /// <summary>
        /// Increse quantity on the resource by a single unit
        /// </summary>
        private void IncreaseQuantity()
        {
            // Increases when there is no max check, when MaxQuantity is zero, or when the current
            // quantity is below it: with a max of 5, quantity 4 becomes 5, and at 5 the user sees
            // an alert instead.
            if (!this.CheckMax || (this.CheckMax && (this.MaxQuantity == 0 
                || this.Quantity < this.MaxQuantity)))
            {
                this.Quantity += 1;
                this.OnPropertyChanged("Quantity");
                this.OnPropertyChanged("TotalPrice");
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert(Utilities.MessageConstants.Alert_Heading, Utilities.MessageConstants.Service_MaxQuantity, Utilities.MessageConstants.Alert_Ok);
                });
            }
        }

        /// <summary>
        /// Decrese quantity on the resource by a single unit
        /// </summary>
        private void DeCreaseQuantity()
        {
            // The floor is 0 when zero-quantity add-ons are allowed and 1 otherwise; at the floor
            // the call does nothing and shows no message.
            if ((Shared.Instance.BRESetting.Allowed0QuantityAddon && this.Quantity > 0) || this.Quantity > 1)
            {
                this.Quantity -= 1;
                this.OnPropertyChanged("Quantity");
                this.OnPropertyChanged("TotalPrice");
            }
        }

    }
}
