/*
 * Drives a weekly availability screen: the signed-in user's status for each day of a
 * Monday-to-Sunday week, the same grid for their team, and popups for setting a status on one day
 * or over a date range. Nothing loads until a "LoadStatusDetail" message carrying "Load" arrives.
 * Then the status lookup (names and hex colors for ids 1 to 4) is filled first, the current week
 * is computed, and LoadUserWeeklyAvailability posts the availability request. The response becomes
 * seven day rows on the main thread and, unless it is a reload, team rows built from the same
 * response. Previous and next shift the week by seven days and reload, and the loadVersion counter
 * keeps only the newest response. The status commands open SetStatusPopup, and SelectedStatusAsyc
 * saves the choice and refreshes the grid.
 */
using ELBEREN.Models;
using ELBEREN.Services;
using ELBEREN.Utilities;
using ELBEREN.Views;
using Plugin.Media;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ELBEREN.ViewModels
{
    public class StatusDetailsViewModel : BaseViewModel
    {
        #region Objectes
        CultureInfo culture = CultureInfo.CurrentCulture;

        /// <summary>
        /// First and last day of the week on screen. Every day-building loop adds 0 to 6 days to
        /// CurrentWeekMonday, and the week label is formatted from both dates.
        /// </summary>
        public DateTime CurrentWeekMonday;
        public DateTime CurrentWeekSunday;
        /// <summary>
        /// Date sent as StartDate in the availability request. The initial load and the previous
        /// and next handlers set it to the same value as CurrentWeekMonday before requesting.
        /// </summary>
        public DateTime CurrentWeekStartDate;

        /// <summary>
        /// Last availability response accepted by LoadUserWeeklyAvailability.
        /// LoadTeamMemberAvailabilityMethod reads the team from this field, not from a parameter,
        /// so the field must be assigned before that method runs.
        /// </summary>
        public WeeklyAvailabilityResponse WeeklyAvailability = new WeeklyAvailabilityResponse();

        #endregion

        #region Services
        Thread serviceThread;

        Thread serviceThread1;

        /// <summary>
        /// Request counter, raised with Interlocked at the start of each availability request. A
        /// response is applied only if the counter still equals the value taken when its request
        /// began. With two overlapping requests, numbered 5 and 6, only the response to 6 reaches
        /// the screen, whichever arrives first.
        /// </summary>
        int loadVersion;

        #endregion

        #region Props
        /// <summary>
        /// Localized day names. GetDayoftheWeekBasedonLanguage keeps only the first character of
        /// each as the one-letter column header.
        /// </summary>
        public string Monday => GeneralConstants.MONDAY;

        public string Tuesday => GeneralConstants.TUESDAY;

        public string Wednesday => GeneralConstants.WEDNESDAY;

        public string Thursday => GeneralConstants.THURSDAY;

        public string Friday => GeneralConstants.FRIDAY;

        public string Saturday => GeneralConstants.SATURDAY;

        public string Sunday => GeneralConstants.SUNDAY;

        /// <summary>
        /// Popup label texts, read from GeneralConstants on every access, so they never raise
        /// change notifications of their own.
        /// </summary>
        public string FromDateLabel => GeneralConstants.FROMDATE;

        public string DateRange => GeneralConstants.DATERANGE;

        public string CloseLabel => GeneralConstants.CLOSE;

        public string EndDateLabel => GeneralConstants.ENDDATE;

        public string YouHaveSetYourStatus => GeneralConstants.YOUHAVESETYOURSTATUS;

        /// <summary>
        /// Range start as shown in the popup. SetMultiDayStatusAsyc sets it in a format chosen by
        /// the language preference.
        /// </summary>
        string fromDateFormatforPopup;
        public string FromDateFormatforPopup
        {
            get => fromDateFormatforPopup;
            set
            {
                fromDateFormatforPopup = value;

                OnPropertyChanged(nameof(FromDateFormatforPopup));
            }
        }

        /// <summary>
        /// Range end as shown in the popup, formatted the same way as FromDateFormatforPopup.
        /// </summary>
        string toDateFormatforPopup;
        public string ToDateFormatforPopup
        {
            get => toDateFormatforPopup;
            set
            {
                toDateFormatforPopup = value;

                OnPropertyChanged(nameof(ToDateFormatforPopup));
            }
        }

        /// <summary>
        /// Display name with the first letter of each space-separated word upper-cased.
        /// UserNameInitial is taken from its first two words.
        /// </summary>
        string userName;
        public string UserName
        {
            get => userName;
            set
            {
                userName = value;

                OnPropertyChanged(nameof(UserName));
            }
        }

        string teamName;
        public string TeamName
        {
            get => teamName;
            set
            {
                teamName = value;

                OnPropertyChanged(nameof(TeamName));
            }
        }

        /// <summary>
        /// One or two upper-case letters, for example "First Second Third" gives "FS" and "Solo"
        /// gives "S".
        /// </summary>
        string userNameInitial;
        public string UserNameInitial
        {
            get => userNameInitial;
            set
            {
                userNameInitial = value;

                OnPropertyChanged(nameof(UserNameInitial));
            }
        }

        /// <summary>
        /// Week label. For en-us it is Sunday's month abbreviation, Monday's two-digit day, a dash,
        /// Sunday's two-digit day and Sunday's four-digit year. A week running from the 29th to the
        /// 4th therefore shows Sunday's month with "29 - 04". Other languages get "29 - 04"
        /// followed by Sunday's month and two-digit year.
        /// </summary>
        string dateLabel;
        public string DateLabel
        {
            get => dateLabel;
            set
            {
                dateLabel = value;

                OnPropertyChanged(nameof(DateLabel));
            }
        }

        /// <summary>
        /// Text of the tapped day shown in the single-day popup, set by SetStatusAsyc.
        /// </summary>
        string statusDate;
        public string StatusDate
        {
            get => statusDate;
            set
            {
                statusDate = value;

                OnPropertyChanged(nameof(StatusDate));
            }
        }

        /// <summary>
        /// Status of the day opened in the single-day popup. SelectedStatusAsyc skips the save when
        /// the picked status equals this value and the range mode is off.
        /// </summary>
        int currentStatusId;
        public int CurrentStatusId
        {
            get => currentStatusId;
            set
            {
                currentStatusId = value;

                OnPropertyChanged(nameof(CurrentStatusId));
            }
        }

        /// <summary>
        /// Date of the tapped day, sent as StatusDate in a single-day save.
        /// </summary>
        DateTime selectedStatusDate;
        public DateTime SelectedStatusDate
        {
            get => selectedStatusDate;
            set
            {
                selectedStatusDate = value;

                OnPropertyChanged(nameof(SelectedStatusDate));
            }
        }

        /// <summary>
        /// English day name of the tapped day, as produced by DayOfWeek.ToString(). After a
        /// successful single-day save it selects the row to update in UserWeeklyAvailabilityList.
        /// </summary>
        string selectedDay;
        public string SelectedDay
        {
            get => selectedDay;
            set
            {
                selectedDay = value;

                OnPropertyChanged(nameof(SelectedDay));
            }
        }

        /// <summary>
        /// Gate for the two popup openers. Each opens a popup only while this is false and sets it
        /// to true. Within this class it is cleared again only after a successful save in
        /// SelectedStatusAsyc.
        /// </summary>
        bool isMultipleClick;
        public bool IsMultipleClick
        {
            get => isMultipleClick;
            set
            {
                isMultipleClick = value;

                OnPropertyChanged(nameof(IsMultipleClick));
            }
        }

        /// <summary>
        /// Range mode flag. SetMultiDayStatusAsyc sets it and clears IsSingleDayVisible.
        /// SelectedStatusAsyc builds a range request only when this is true and the other flag is
        /// false.
        /// </summary>
        bool isMultiDayRangeVisible;
        public bool IsMultiDayRangeVisible
        {
            get => isMultiDayRangeVisible;
            set
            {
                isMultiDayRangeVisible = value;

                OnPropertyChanged(nameof(IsMultiDayRangeVisible));
            }
        }

        /// <summary>
        /// Single-day mode flag. SetStatusAsyc sets it and clears IsMultiDayRangeVisible, so after
        /// either opener exactly one of the two flags is true.
        /// </summary>
        bool isSingleDayVisible;
        public bool IsSingleDayVisible
        {
            get => isSingleDayVisible;
            set
            {
                isSingleDayVisible = value;

                OnPropertyChanged(nameof(IsSingleDayVisible));
            }
        }

        /// <summary>
        /// Seven rows, Monday first. The list is replaced as a whole with a new collection, never
        /// edited in place.
        /// </summary>
        ObservableCollection<UserWeeklyAvailabilityModel> userWeeklyAvailabilityList = new ObservableCollection<UserWeeklyAvailabilityModel>();
        public ObservableCollection<UserWeeklyAvailabilityModel> UserWeeklyAvailabilityList
        {
            get => userWeeklyAvailabilityList;
            set
            {
                userWeeklyAvailabilityList = value;

                OnPropertyChanged(nameof(UserWeeklyAvailabilityList));
            }
        }

        /// <summary>
        /// Team rows in display order: the manager, then delegate managers sorted by display name,
        /// then the remaining members sorted by display name.
        /// </summary>
        ObservableCollection<TeamMemberWeeklyAvailabilityModel> teamMemberWeeklyAvailabilityList = new ObservableCollection<TeamMemberWeeklyAvailabilityModel>();
        public ObservableCollection<TeamMemberWeeklyAvailabilityModel> TeamMemberWeeklyAvailabilityList
        {
            get => teamMemberWeeklyAvailabilityList;
            set
            {
                teamMemberWeeklyAvailabilityList = value;

                OnPropertyChanged(nameof(TeamMemberWeeklyAvailabilityList));
            }
        }

        /// <summary>
        /// Status lookup entries. They supply the names and hex colors that
        /// LoadStatusColorSubMethod resolves. The constructor awaits the lookup before the weekly
        /// load, so this list is filled before any day color is computed.
        /// </summary>
        ObservableCollection<StatusModel> statusData = new ObservableCollection<StatusModel>();
        public ObservableCollection<StatusModel> StatusData
        {
            get => statusData;
            set
            {
                statusData = value;

                OnPropertyChanged(nameof(StatusData));
            }
        }

        /// <summary>
        /// Names of status ids 1 to 4, in order, set by GetWeeklyAvailablityStatus.
        /// </summary>
        string statusOne;
        public string StatusOne
        {
            get => statusOne;
            set
            {
                statusOne = value;

                OnPropertyChanged(nameof(StatusOne));
            }
        }

        string statusTwo;
        public string StatusTwo
        {
            get => statusTwo;
            set
            {
                statusTwo = value;

                OnPropertyChanged(nameof(StatusTwo));
            }
        }

        string statusThree;
        public string StatusThree
        {
            get => statusThree;
            set
            {
                statusThree = value;

                OnPropertyChanged(nameof(StatusThree));
            }
        }

        string statusFour;
        public string StatusFour
        {
            get => statusFour;
            set
            {
                statusFour = value;

                OnPropertyChanged(nameof(StatusFour));
            }
        }

        /// <summary>
        /// Colors of status ids 1 to 4, parsed from the lookup's hex codes.
        /// </summary>
        Color statusOneColor;
        public Color StatusOneColor
        {
            get => statusOneColor;
            set
            {
                statusOneColor = value;

                OnPropertyChanged(nameof(StatusOneColor));
            }
        }

        Color statusTwoColor;
        public Color StatusTwoColor
        {
            get => statusTwoColor;
            set
            {
                statusTwoColor = value;

                OnPropertyChanged(nameof(StatusTwoColor));
            }
        }

        Color statusThreeColor;
        public Color StatusThreeColor
        {
            get => statusThreeColor;
            set
            {
                statusThreeColor = value;

                OnPropertyChanged(nameof(StatusThreeColor));
            }
        }

        Color statusFourColor;
        public Color StatusFourColor
        {
            get => statusFourColor;
            set
            {
                statusFourColor = value;

                OnPropertyChanged(nameof(StatusFourColor));
            }
        }

        /// <summary>
        /// Profile image of the user. A URL string built from the API base address is assigned and
        /// converted implicitly to an ImageSource.
        /// </summary>
        ImageSource userPhoto;
        public ImageSource UserPhoto
        {
            get => userPhoto;
            set
            {
                userPhoto = value;

                OnPropertyChanged(nameof(UserPhoto));
            }
        }

        /// <summary>
        /// Once this is true, later loads leave UserPhoto as it is, so changing weeks does not
        /// reassign the image.
        /// </summary>
        bool isUserPhotoVisible;
        public bool IsUserPhotoVisible
        {
            get => isUserPhotoVisible;
            set
            {
                isUserPhotoVisible = value;

                OnPropertyChanged(nameof(IsUserPhotoVisible));
            }
        }

        /// <summary>
        /// Background for the initials badge. A new light color is drawn on every accepted load.
        /// </summary>
        Color randomBackgroundColor;
        public Color RandomBackgroundColor
        {
            get => randomBackgroundColor;
            set
            {
                randomBackgroundColor = value;

                OnPropertyChanged(nameof(RandomBackgroundColor));
            }
        }

        /// <summary>
        /// Set to true only when the response has a team with at least one member. An absent or
        /// empty team leaves this flag as it was.
        /// </summary>
        bool isTeamVisible;
        public bool IsTeamVisible
        {
            get => isTeamVisible;
            set
            {
                isTeamVisible = value;

                OnPropertyChanged(nameof(IsTeamVisible));
            }
        }

        /// <summary>
        /// Loader flag. It is raised at the start of the initial load and lowered at the end of
        /// team building or in any catch block.
        /// </summary>
        bool isLoaderVisible;
        public bool IsLoaderVisible
        {
            get => isLoaderVisible;
            set
            {
                isLoaderVisible = value;

                OnPropertyChanged(nameof(IsLoaderVisible));
            }
        }

        /// <summary>
        /// Start of the range to save. SetMultiDayStatusAsyc resets it to now, and only its date
        /// part is sent.
        /// </summary>
        DateTime fromDate = DateTime.Now;
        public DateTime FromDate
        {
            get => fromDate;
            set
            {
                fromDate = value;

                OnPropertyChanged(nameof(FromDate));
            }
        }

        /// <summary>
        /// End of the range to save, reset together with FromDate.
        /// </summary>
        DateTime toDate = DateTime.Now;
        public DateTime ToDate
        {
            get => toDate;
            set
            {
                toDate = value;

                OnPropertyChanged(nameof(ToDate));
            }
        }

        DateTime currentDate = DateTime.Now;
        public DateTime CurrentDate
        {
            get => currentDate;
            set
            {
                currentDate = value;

                OnPropertyChanged(nameof(CurrentDate));
            }
        }

        /// <summary>
        /// Name of the status just saved for a range, shown in the summary popup.
        /// </summary>
        string multiDaySelectedStatus;
        public string MultiDaySelectedStatus
        {
            get => multiDaySelectedStatus;
            set
            {
                multiDaySelectedStatus = value;

                OnPropertyChanged(nameof(MultiDaySelectedStatus));
            }
        }

        /// <summary>
        /// Range start and end as shown in the summary popup, in the language-dependent format set
        /// by SelectedStatusAsyc.
        /// </summary>
        string selectedMultiDayFromDate;
        public string SelectedMultiDayFromDate
        {
            get => selectedMultiDayFromDate;
            set
            {
                selectedMultiDayFromDate = value;

                OnPropertyChanged(nameof(SelectedMultiDayFromDate));
            }
        }

        string selectedMultiDayToDate;
        public string SelectedMultiDayToDate
        {
            get => selectedMultiDayToDate;
            set
            {
                selectedMultiDayToDate = value;

                OnPropertyChanged(nameof(SelectedMultiDayToDate));
            }
        }

        /// <summary>
        /// Whole days between the range dates, counted from their date parts. The 3rd to the 5th
        /// gives 2, and a range of one day gives 0, which suppresses the summary popup.
        /// </summary>
        int multiDayCount;
        public int MultiDayCount
        {
            get => multiDayCount;
            set
            {
                multiDayCount = value;

                OnPropertyChanged(nameof(MultiDayCount));
            }
        }

        /// <summary>
        /// True while the set-status popup is open. It is set by both openers and cleared after a
        /// successful save.
        /// </summary>
        bool setPopupActive;
        public bool SetPopupActive
        {
            get => setPopupActive;
            set
            {
                setPopupActive = value;

                OnPropertyChanged(nameof(SetPopupActive));
            }
        }

        /// <summary>
        /// True while the range summary popup is open. It is cleared by MultiDaySummaryCloseAsync.
        /// </summary>
        bool multiDayConfirmationPopupActive;
        public bool MultiDayConfirmationPopupActive
        {
            get => multiDayConfirmationPopupActive;
            set
            {
                multiDayConfirmationPopupActive = value;

                OnPropertyChanged(nameof(MultiDayConfirmationPopupActive));
            }
        }

        #endregion

        #region Ctor

        /// <summary>
        /// Stores the API helper and registers a one-shot subscription that starts the whole load.
        /// </summary>
        public StatusDetailsViewModel(IApiHelper apiHelper)
        {
            _client = apiHelper;

            // The subscriber key is string.Empty and the sender type is string. Messages with any
            // argument other than "Load" are ignored and leave the subscription in place.
            MessagingCenter.Subscribe<string, string>(string.Empty, "LoadStatusDetail", async (sender, args) =>
            {
                // The status lookup is awaited before the weekly load because the day colors
                // resolve status ids through StatusData.
                if (args == "Load")
                {
                    await GetWeeklyAvailablityStatus();

                    await GetWeeklyUserAvailability();

                    // The subscription is removed only after both loads have been awaited, so
                    // later "Load" messages do nothing.
                    MessagingCenter.Unsubscribe<string, string>(string.Empty, "LoadStatusDetail");
                }
            });
        }

        /// <summary>
        /// Computes the Monday and Sunday of the current week, sets the week label, and starts the
        /// availability load. Called once, from the subscription.
        /// </summary>
        private async Task GetWeeklyUserAvailability()
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsLoaderVisible = true;
                });

                CurrentWeekStartDate = DateTime.Now;

                DateTime currentDate = DateTime.Today;

                // Days back to Monday. Adding 7 keeps the dividend non-negative, because C# %
                // keeps the sign of the left operand. Wednesday gives (3 - 1 + 7) % 7 = 2. Sunday
                // gives (0 - 1 + 7) % 7 = 6, so a Sunday belongs to the week that began six days
                // earlier.
                int diff = ((int)currentDate.DayOfWeek -
                                (int)DayOfWeek.Monday + 7) % 7;

                // DateTime.Today has no time part, so Monday and every date derived from it are at
                // midnight.
                CurrentWeekStartDate = CurrentWeekMonday = currentDate.AddDays(-diff);

                // Sunday is always six days after Monday.
                CurrentWeekSunday = CurrentWeekMonday.AddDays(6);

                string languagePreference = Shared.Instance.User.LanguagePreference.ToLower();

                // Only "en-us", in any letter case, gets the month-first label. Every other
                // preference gets the day-first label.
                if (!string.IsNullOrWhiteSpace(languagePreference) && languagePreference.Equals("en-us"))
                {
                    DateLabel = CurrentWeekSunday.ToString("MMM") + " " + CurrentWeekMonday.ToString("dd") + " - " + CurrentWeekSunday.ToString("dd") + " " + CurrentWeekSunday.ToString("yyyy");
                }
                else
                {
                    // Day-first form, for example "29 - 04" followed by Sunday's month and a
                    // two-digit year.
                    DateLabel = CurrentWeekMonday.ToString("dd") + " - " + CurrentWeekSunday.ToString("dd") + " " + CurrentWeekSunday.ToString("MMM yy");
                }
                
                // Rows arrive later through the main-thread callback, and team building lowers the
                // loader.
                await LoadUserWeeklyAvailability();
            }
            catch (Exception ex)
            {
                // Any failure here lowers the loader and is reported to App Center.
                IsLoaderVisible = false;

                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Requests the availability for the week starting at CurrentWeekStartDate. Pass isReload =
        /// true to refresh only the user's rows and leave the team rows untouched, as the range
        /// save does. The previous and next handlers pass nothing, so they rebuild the team as
        /// well.
        /// </summary>
        public async Task LoadUserWeeklyAvailability(bool isReload = false)
        {
            try
            {
                // The counter value taken here is captured by the main-thread callback for the
                // staleness check.
                int version = Interlocked.Increment(ref loadVersion);

                // The round trip through "yyyy-MM-dd" drops the time of day, leaving the calendar
                // date at midnight.
                string startDate = CurrentWeekStartDate.ToString("yyyy-MM-dd");

                DateTime startDateFormat = DateTime.ParseExact(startDate, "yyyy-MM-dd",CultureInfo.InvariantCulture);

                WeeklyAvailabilityRequest weeklyAvailability = new WeeklyAvailabilityRequest
                {
                    AppUserId = Shared.Instance.User.AppUserId,
                    StartDate = startDateFormat
                };

                // ConfigureAwait(false) lets the continuation run off the UI thread, which is why
                // the screen updates below are posted to the main thread.
                WeeklyAvailabilityResponse weeklyAvailabilityObject = await _client.PostJsonAsync<object, WeeklyAvailabilityResponse>("/api/EmployeeBooking/UserAvailability", weeklyAvailability).ConfigureAwait(false);
                   
                // A null response leaves every property unchanged.
                if (weeklyAvailabilityObject != null)
                {
                   // The week is built on the main thread. A result from an older request is
                   // dropped. This method returns as soon as the work is posted, so callers that
                   // await it do not wait for the list to be filled.
                   Device.BeginInvokeOnMainThread(() =>
                   {
                       try
                       {
                       if (version != Volatile.Read(ref loadVersion))
                       {
                           return;
                       }

                       // Each space-separated word of the display name gets an upper-case first
                       // letter.
                       UserName = GetFirstCharUpperinSentence(weeklyAvailabilityObject.AppUserDisplayName);

                       string[] nameArray = UserName.Split(" ");

                       // Initials come from the first letter of the first two words. "First Second
                       // Third" gives "FS".
                       UserNameInitial = nameArray[0].Substring(0, 1).ToUpper() + (nameArray.Length > 1 ? nameArray[1].Substring(0, 1).ToUpper() : string.Empty);

                       // The photo is assigned only while none is visible. With no image file name
                       // it stays null and hidden.
                       if (!IsUserPhotoVisible)
                       {
                           UserPhoto = !string.IsNullOrWhiteSpace(weeklyAvailabilityObject.AppUserProfileImageFileName) ? Shared.Instance.ApiUrl + string.Format("/api/Image/UserProfile/{0}", weeklyAvailabilityObject.AppUserProfileImageFileName) : null;

                           IsUserPhotoVisible = !string.IsNullOrWhiteSpace(weeklyAvailabilityObject.AppUserProfileImageFileName);
                       }

                       // A new random light color on every accepted response, including week
                       // changes.
                       RandomBackgroundColor = RandomColor();

                       // Stored so that LoadTeamMemberAvailabilityMethod, called below without
                       // arguments, reads this response.
                       WeeklyAvailability = weeklyAvailabilityObject;

                       List<UserWeeklyAvailabilityModel> items = new List<UserWeeklyAvailabilityModel>();

                       // Seven days, i = 0 for Monday up to i = 6 for Sunday.
                       foreach (var i in Enumerable.Range(0, 7))
                       {
                           var currentDate = CurrentWeekMonday.AddDays(i);

                           var dayoftheWeek = currentDate.DayOfWeek.ToString();

                           // Formatted and parsed back with the current culture. The parsed value
                           // keeps the same day, month and year as currentDate, and
                           // CurrentDateString keeps the culture-formatted text.
                           string formattedDate = currentDate.Date.ToString();

                           var dayDate = DateTime.Parse(formattedDate);

                           var day = dayDate.Day;

                           var month = dayDate.Month;

                           var year = dayDate.Year;

                           // The day's status and color are looked up by its English name in the
                           // user's part of the response, and the one-letter header comes from the
                           // localized name.
                           items.Add(new UserWeeklyAvailabilityModel { CurrentDayStatus = GetStatusbyDays(dayoftheWeek, weeklyAvailabilityObject), CurrentDayStatusColor = LoadStatusColor(weeklyAvailabilityObject, dayoftheWeek), CurrentDate = currentDate, CurrentDateString = formattedDate, CurrentDayInitial = GetDayoftheWeekBasedonLanguage(dayoftheWeek), Dayoftheweek = dayoftheWeek, CurrentDay = day, CurrentMonth = month, CurrentYear = year });
                       }

                       // Replacing the collection raises a single change notification for the list
                       // instead of seven inserts.
                       UserWeeklyAvailabilityList = new ObservableCollection<UserWeeklyAvailabilityModel>(items);

                       // Team rows are rebuilt on every load except a reload after a range save.
                       if (!isReload)
                       {
                            LoadTeamMemberAvailabilityMethod();
                       }
                       }
                       catch (Exception ex)
                       {
                           IsLoaderVisible = false;

                           Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                       }
                   });
                }
            }
            catch (Exception ex)
            {
                IsLoaderVisible = false;

                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Maps an English day name to the first character of its localized name. Callers pass
        /// DayOfWeek.ToString(), which yields the enum names whatever the culture, so one of the
        /// seven cases matches. An unmatched name leaves the empty string, and indexing it throws
        /// IndexOutOfRangeException.
        /// </summary>
        char GetDayoftheWeekBasedonLanguage(string dayoftheWeek)
        {
            string day = string.Empty;

            switch (dayoftheWeek)
            {
                case "Monday":
                    day = Monday;
                    break;
                case "Tuesday":
                    day = Tuesday;
                    break;
                case "Wednesday":
                    day = Wednesday;
                    break;
                case "Thursday":
                    day = Thursday;
                    break;
                case "Friday":
                    day = Friday;
                    break;
                case "Saturday":
                    day = Saturday;
                    break;
                case "Sunday":
                    day = Sunday;
                    break;
                 default:
                    break;
            }

            // First character only; a localized name beginning with "T" gives 'T'.
            return day[0];
        }

        /// <summary>
        /// Builds the team grid from the WeeklyAvailability field. It runs inside the main-thread
        /// callback of LoadUserWeeklyAvailability, after the field is assigned, and it lowers the
        /// loader when done.
        /// </summary>
        void LoadTeamMemberAvailabilityMethod()
        {
            try
            {
                // Without a team, the team name, list and visibility keep their previous values.
                if (WeeklyAvailability != null && WeeklyAvailability.Team != null)
                {
                    TeamName = GetFirstCharUpperinSentence(WeeklyAvailability.Team.TeamName);

                    string currentDayOfWeek = string.Empty;

                    DateTime currentDate;

                    if (WeeklyAvailability.Team.TeamMember != null && WeeklyAvailability.Team.TeamMember.Any())
                    {
                        var items = new List<TeamMemberWeeklyAvailabilityModel>();

                        // Display names already given a row. The manager and delegate passes fill
                        // it, and the last pass skips any member whose display name is in it, even
                        // with a different user id.
                        var processedMembers = new Dictionary<string, bool>(); 

                        // The manager is found by user id among the members. If the manager is not
                        // a member, no manager row is added.
                        TeamMemberAvailabilityModel managerDetails = WeeklyAvailability.Team.TeamMember.FirstOrDefault(member => member.TeamMemberAppUserId == WeeklyAvailability.Team.ManagerAppUserId);

                        if (managerDetails != null)
                        {
                            var weeklyData = new List<TeamMemberWeeklyDataModel>();

                            foreach (var i in Enumerable.Range(0, 7))
                            {
                                currentDate = CurrentWeekMonday.AddDays(i);

                                currentDayOfWeek = currentDate.DayOfWeek.ToString();

                                weeklyData.Add(new TeamMemberWeeklyDataModel { CurrentDayStatus = GetStatusbyDays(currentDayOfWeek, WeeklyAvailability, true, managerDetails.TeamMemberAppUserId), CurrentDayInitial = GetDayoftheWeekBasedonLanguage(currentDayOfWeek), CurrentDayStatusColor = LoadStatusColor(WeeklyAvailability, currentDayOfWeek, true, managerDetails.TeamMemberAppUserId) });
                            }

                            // The manager row's photo is visible whenever an image file name is
                            // present.
                            items.Add(new TeamMemberWeeklyAvailabilityModel { TeamMemberNameInitial = GetNameInitial(managerDetails.TeamMemberDisplayName), RandomBackgroundColor = RandomColor(), TeamMemberName = GetFirstCharUpperinSentence(managerDetails.TeamMemberDisplayName), TeamMemberPhoto = !string.IsNullOrWhiteSpace(managerDetails.TeamMemberProfileImageFileName) ? Shared.Instance.ApiUrl + string.Format("/api/Image/UserProfile/{0}", managerDetails.TeamMemberProfileImageFileName) : null, IsTeamMemberPhotoVisible = !string.IsNullOrWhiteSpace(managerDetails.TeamMemberProfileImageFileName), TeamMemberProfileImageFileName = managerDetails.TeamMemberProfileImageFileName, TeamMemberWeeklyData = weeklyData });

                            // Keyed by display name, so a delegate or member sharing the manager's
                            // display name gets no separate row.
                            processedMembers[managerDetails.TeamMemberDisplayName] = true;
                        }

                        // Only delegates whose id also appears among the members are kept, because
                        // their statuses are read from the member entry with that id. They are
                        // sorted by display name, and ToList fixes the sequence before the loop.
                        foreach (TeamDelegateManagerModel delegateManager in WeeklyAvailability.Team.TeamDelegateManager.Where(delegateManager => WeeklyAvailability.Team.TeamMember.Any(member => member.TeamMemberAppUserId == delegateManager.DelegateManagerAppUserId)).OrderBy(delegateManager => delegateManager.DelegateManagerDisplayName).ToList())
                        {
                            // A delegate who is also the manager, or who repeats an earlier
                            // delegate's display name, is skipped here.
                            if (!processedMembers.ContainsKey(delegateManager.DelegateManagerDisplayName))
                            {
                                var weeklyData = new List<TeamMemberWeeklyDataModel>();

                                foreach (var i in Enumerable.Range(0, 7))
                                {
                                    currentDate = CurrentWeekMonday.AddDays(i);

                                    currentDayOfWeek = currentDate.DayOfWeek.ToString();

                                    weeklyData.Add(new TeamMemberWeeklyDataModel { CurrentDayStatus = GetStatusbyDays(currentDayOfWeek, WeeklyAvailability, true, delegateManager.DelegateManagerAppUserId), CurrentDayInitial = GetDayoftheWeekBasedonLanguage(currentDayOfWeek), CurrentDayStatusColor = LoadStatusColor(WeeklyAvailability, currentDayOfWeek, true, delegateManager.DelegateManagerAppUserId) });
                                }

                                // The name and photo come from the delegate entry, while the seven
                                // statuses come from the matching member entry.
                                items.Add(new TeamMemberWeeklyAvailabilityModel { TeamMemberNameInitial = GetNameInitial(delegateManager.DelegateManagerDisplayName), RandomBackgroundColor = RandomColor(), TeamMemberName = GetFirstCharUpperinSentence(delegateManager.DelegateManagerDisplayName), TeamMemberPhoto = !string.IsNullOrWhiteSpace(delegateManager.DelegateManagerProfileImageFileName) ? Shared.Instance.ApiUrl + string.Format("/api/Image/UserProfile/{0}", delegateManager.DelegateManagerProfileImageFileName) : null, IsTeamMemberPhotoVisible = !string.IsNullOrWhiteSpace(delegateManager.DelegateManagerProfileImageFileName), TeamMemberProfileImageFileName = delegateManager.DelegateManagerProfileImageFileName, TeamMemberWeeklyData = weeklyData });

                                processedMembers[delegateManager.DelegateManagerDisplayName] = true;
                            }
                        }

                        // Remaining members in display-name order. This pass does not add names to
                        // processedMembers, so two ordinary members with the same display name
                        // both get rows.
                        foreach (TeamMemberAvailabilityModel member in WeeklyAvailability.Team.TeamMember.Where(member => !processedMembers.ContainsKey(member.TeamMemberDisplayName)).OrderBy(member => member.TeamMemberDisplayName).ToList())
                        {
                            var weeklyData = new List<TeamMemberWeeklyDataModel>();

                            foreach (var i in Enumerable.Range(0, 7))
                            {
                                currentDate = CurrentWeekMonday.AddDays(i);

                                currentDayOfWeek = currentDate.DayOfWeek.ToString();

                                weeklyData.Add(new TeamMemberWeeklyDataModel { CurrentDayStatus = GetStatusbyDays(currentDayOfWeek, WeeklyAvailability, true, member.TeamMemberAppUserId), CurrentDayInitial = GetDayoftheWeekBasedonLanguage(currentDayOfWeek), CurrentDayStatusColor = LoadStatusColor(WeeklyAvailability, currentDayOfWeek, true, member.TeamMemberAppUserId) });
                            }

                            items.Add(new TeamMemberWeeklyAvailabilityModel { TeamMemberNameInitial = GetNameInitial(member.TeamMemberDisplayName), RandomBackgroundColor = RandomColor(), TeamMemberName = GetFirstCharUpperinSentence(member.TeamMemberDisplayName), TeamMemberPhoto = !string.IsNullOrWhiteSpace(member.TeamMemberProfileImageFileName) ? Shared.Instance.ApiUrl + string.Format("/api/Image/UserProfile/{0}", member.TeamMemberProfileImageFileName) : null, IsTeamMemberPhotoVisible = false, TeamMemberProfileImageFileName = member.TeamMemberProfileImageFileName, TeamMemberWeeklyData = weeklyData });
                        }

                        // Set only when there is at least one member.
                        IsTeamVisible = true;
                        TeamMemberWeeklyAvailabilityList = new ObservableCollection<TeamMemberWeeklyAvailabilityModel>(items);
                    }
                }

                // The loader is hidden on the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsLoaderVisible = false;
                });
            }
            catch (Exception ex)
            {
                IsLoaderVisible = false;

                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Returns one or two upper-case initials from the first two space-separated words, or an
        /// empty string for null or blank input.
        /// </summary>
        string GetNameInitial(string teamMemberDisplayName)
        {
            string memberInitial = string.Empty;

            if (!string.IsNullOrWhiteSpace(teamMemberDisplayName))
            {
                // Split keeps empty pieces, so a name starting with a space yields an empty first
                // piece.
                string[] nameArray = teamMemberDisplayName.Split(" ");

                if (nameArray.Length > 0)
                {
                    memberInitial = nameArray[0].Substring(0, 1).ToUpper() + (nameArray.Length > 1 ? nameArray[1].Substring(0, 1).ToUpper() : string.Empty);
                }
            }

            return memberInitial;
        }

        /// <summary>
        /// Upper-cases the first character of each piece between single spaces and leaves the rest
        /// unchanged. Runs of spaces survive the rejoin, so "abc  def" becomes "Abc  Def". The
        /// input must not be null.
        /// </summary>
        string GetFirstCharUpperinSentence(string text)
        {
            // Splitting and rejoining on the same single space keeps the original spacing.
            string[] arr = text.Split(' ');

            for (int i = 0; i < arr.Length; i++)
            {
                if (!String.IsNullOrEmpty(arr[i]))
                {
                    // Empty pieces, produced by repeated spaces, are skipped, so no index is taken
                    // on them.
                    arr[i] = Char.ToUpper(arr[i][0]) + arr[i].Substring(1);
                }
            }

            return String.Join(" ", arr);
        }

        /// <summary>
        /// Returns the status id for a day, either from the user's fields in the response or, in
        /// team mode, from the member whose user id matches. It returns 0 when the response or team
        /// is missing or the day name is unknown. LoadStatusColorSubMethod maps 0 to light grey.
        /// </summary>
        int GetStatusbyDays(string dayoftheWeek, WeeklyAvailabilityResponse weeklyAvailability, bool isTeamMemberWeekly = false, string teamMemberAppuserId = null)
        {
            int status = 0;

            // In team mode a missing team falls through both branches and returns 0.
            if (isTeamMemberWeekly && weeklyAvailability != null && weeklyAvailability.Team != null && weeklyAvailability.Team.TeamMember.Any())
            {
                switch (dayoftheWeek)
                {
                    case "Monday":
                        // FirstOrDefault yields null for an unknown id. Every caller passes an id
                        // taken from, or checked against, the member list.
                        status = weeklyAvailability.Team.TeamMember.FirstOrDefault(x => x.TeamMemberAppUserId == teamMemberAppuserId).Monday;
                        break;
                    case "Tuesday":
                        status = weeklyAvailability.Team.TeamMember.FirstOrDefault(x => x.TeamMemberAppUserId == teamMemberAppuserId).Tuesday;
                        break;
                    case "Wednesday":
                        status = weeklyAvailability.Team.TeamMember.FirstOrDefault(x => x.TeamMemberAppUserId == teamMemberAppuserId).Wednesday;
                        break;
                    case "Thursday":
                        status = weeklyAvailability.Team.TeamMember.FirstOrDefault(x => x.TeamMemberAppUserId == teamMemberAppuserId).Thursday;
                        break;
                    case "Friday":
                        status = weeklyAvailability.Team.TeamMember.FirstOrDefault(x => x.TeamMemberAppUserId == teamMemberAppuserId).Friday;
                        break;
                    case "Saturday":
                        status = weeklyAvailability.Team.TeamMember.FirstOrDefault(x => x.TeamMemberAppUserId == teamMemberAppuserId).Saturday;
                        break;
                    case "Sunday":
                        status = weeklyAvailability.Team.TeamMember.FirstOrDefault(x => x.TeamMemberAppUserId == teamMemberAppuserId).Sunday;
                        break;
                    default:
                        break;
                }
            }
            else if (!isTeamMemberWeekly)
            {
                if (weeklyAvailability != null)
                {
                    switch (dayoftheWeek)
                    {
                        case "Monday":
                            status = weeklyAvailability.Monday;
                            break;
                        case "Tuesday":
                            status = weeklyAvailability.Tuesday;
                            break;
                        case "Wednesday":
                            status = weeklyAvailability.Wednesday;
                            break;
                        case "Thursday":
                            status = weeklyAvailability.Thursday;
                            break;
                        case "Friday":
                            status = weeklyAvailability.Friday;
                            break;
                        case "Saturday":
                            status = weeklyAvailability.Saturday;
                            break;
                        case "Sunday":
                            status = weeklyAvailability.Sunday;
                            break;
                        default:
                            break;
                    }
                }
            }

            // 0 means no status set for the day.
            return status;
        }

        /// <summary>
        /// Fills StatusData and the four name and color properties. It uses the shared cached list
        /// when it has items and makes no request then. Otherwise it fetches the list for the
        /// user's language and stores it in the cache.
        /// </summary>
        async Task GetWeeklyAvailablityStatus()
        {
            try
            {
                // On the cached path StatusColor is not recomputed, because items cached by this
                // method already had it set.
                if (Shared.Instance.StatusDataList != null && Shared.Instance.StatusDataList.Any())
                {
                    StatusData = new ObservableCollection<StatusModel>(Shared.Instance.StatusDataList);

                    // Ids 1 to 4 must all be present. A missing one makes FirstOrDefault return
                    // null and throws, the catch reports it, and the properties after it stay
                    // unset.
                    StatusOne = StatusData.FirstOrDefault(x => x.StatusId == 1).StatusName;

                    StatusTwo = StatusData.FirstOrDefault(x => x.StatusId == 2).StatusName;

                    StatusThree = StatusData.FirstOrDefault(x => x.StatusId == 3).StatusName;

                    StatusFour = StatusData.FirstOrDefault(x => x.StatusId == 4).StatusName;

                    StatusOneColor = Color.FromHex(StatusData.FirstOrDefault(x => x.StatusId == 1).StatusColorCode);

                    StatusTwoColor = Color.FromHex(StatusData.FirstOrDefault(x => x.StatusId == 2).StatusColorCode);

                    StatusThreeColor = Color.FromHex(StatusData.FirstOrDefault(x => x.StatusId == 3).StatusColorCode);

                    StatusFourColor = Color.FromHex(StatusData.FirstOrDefault(x => x.StatusId == 4).StatusColorCode);

                    return;
                }

                // The lowered language preference is part of the URL path, so the names come back
                // in the user's language.
                string languagePreference = Shared.Instance.User.LanguagePreference.ToLower();

                var url = string.Format("/api/LookUpItem/WeeklyAvailabilityStatus/{0}", languagePreference);

                // ConfigureAwait(false) means the assignments below may run off the UI thread.
                List<StatusModel> status = await _client.GetJsonAsync<List<StatusModel>>(url).ConfigureAwait(false);

                if (status != null && status.Any())
                {
                    // Each item gets a parsed Color next to its hex code, for bindings that need a
                    // Color value.
                    foreach (var item in status)
                    {
                        item.StatusColor = Color.FromHex(item.StatusColorCode);
                    }

                    StatusData = new ObservableCollection<StatusModel>(status);

                    // Cached for later screens, which then take the branch above without a
                    // request.
                    Shared.Instance.StatusDataList = status;

                    StatusOne = StatusData.FirstOrDefault(x => x.StatusId == 1).StatusName;

                    StatusTwo = StatusData.FirstOrDefault(x => x.StatusId == 2).StatusName;

                    StatusThree = StatusData.FirstOrDefault(x => x.StatusId == 3).StatusName;

                    StatusFour = StatusData.FirstOrDefault(x => x.StatusId == 4).StatusName;

                    StatusOneColor = Color.FromHex(StatusData.FirstOrDefault(x => x.StatusId == 1).StatusColorCode);

                    StatusTwoColor = Color.FromHex(StatusData.FirstOrDefault(x => x.StatusId == 2).StatusColorCode);

                    StatusThreeColor = Color.FromHex(StatusData.FirstOrDefault(x => x.StatusId == 3).StatusColorCode);

                    StatusFourColor = Color.FromHex(StatusData.FirstOrDefault(x => x.StatusId == 4).StatusColorCode);
                }
            }
            catch (Exception ex)
            {
                IsLoaderVisible = false;

                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        #endregion

        #region Cmds

        /// <summary>
        /// Each read of the property creates a new Command that forwards to the async handler.
        /// </summary>
        public ICommand NextCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await NextAsyc();
                });
            }
        }

        public ICommand PreviousCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await PreviousAsyc();
                });
            }
        }

        /// <summary>
        /// The command parameter is the tapped day row.
        /// </summary>
        public ICommand SetStatusCommand
        {
            get
            {
                return new Command<UserWeeklyAvailabilityModel>(async (arg) =>
                {
                    await SetStatusAsyc(arg);
                });
            }
        }

        public ICommand SetMultiDayStatusCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await SetMultiDayStatusAsyc();
                });
            }
        }

        public ICommand MultiDaySummaryCloseCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await MultiDaySummaryCloseAsync();
                });
            }
        }

        /// <summary>
        /// The command parameter is the status picked in the popup.
        /// </summary>
        public ICommand SelectedStatusCommand
        {
            get
            {
                return new Command<StatusModel>(async (arg) =>
                {
                    await SelectedStatusAsyc(arg);
                });
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Saves the picked status for the single day or the range, depending on the mode flags. On
        /// success it updates the grid, closes the popup and, for a range of more than one day,
        /// opens the summary. A null argument, a refused save or a thrown error leaves the popup
        /// open and IsMultipleClick set.
        /// </summary>
        async Task SelectedStatusAsyc(StatusModel arg)
        {
            try
            {
                if (arg != null)
                {
                    // In single-day mode, picking the day's current status does nothing. In range
                    // mode every pick is saved.
                    if (CurrentStatusId != arg.StatusId || IsMultiDayRangeVisible)
                    {
                        SaveDailyAvailabilityStatusRequest request = new SaveDailyAvailabilityStatusRequest();

                        // Single-day request: only the date part of the tapped day is sent.
                        if (IsSingleDayVisible && !IsMultiDayRangeVisible)
                        {
                            var statusDate = SelectedStatusDate.ToString("yyyy-MM-dd");

                            var statusDateFormat = DateTime.ParseExact(statusDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);

                            request = new SaveDailyAvailabilityStatusRequest
                            {
                                AppUserId = Shared.Instance.User.AppUserId,
                                StatusDate = statusDateFormat,
                                StatusId = arg.StatusId
                            };
                        }
                        else if (!IsSingleDayVisible && IsMultiDayRangeVisible)
                        {
                            // Range request: both ends are reduced to their date parts.
                            var fromDate = FromDate.ToString("yyyy-MM-dd");

                            var fromDateFormat = DateTime.ParseExact(fromDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);

                            var toDate = ToDate.ToString("yyyy-MM-dd");

                            var toDateFormat = DateTime.ParseExact(toDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);

                            // The range start goes in StatusDate, the same field a single-day save
                            // uses, and the end goes in StatusRangeEndDate.
                            request = new SaveDailyAvailabilityStatusRequest
                            {
                                AppUserId = Shared.Instance.User.AppUserId,
                                StatusDate = fromDateFormat,
                                StatusRangeEndDate = toDateFormat,
                                StatusId = arg.StatusId
                            };
                        }

                        // The rest of this method runs only if the call returns; an exception
                        // skips to the catch.
                        SaveDailyAvailabilityStatusResponse daResponse = await _client.PostJsonAsync<object, SaveDailyAvailabilityStatusResponse>("/api/EmployeeBooking/SaveDailyAvailabilityStatus", request).ConfigureAwait(false);

                        // A null response or a false Result leaves the screen and the popup as
                        // they are.
                        if (daResponse != null && daResponse.Result)
                        {
                            if (IsSingleDayVisible && !IsMultiDayRangeVisible)
                            {
                                // ToList forces the Select, whose lambda updates the status and
                                // color of the row for SelectedDay in place. The projection itself
                                // is discarded.
                                UserWeeklyAvailabilityList.Where(x => x.Dayoftheweek == SelectedDay).Select(s => { s.CurrentDayStatus = arg.StatusId; s.CurrentDayStatusColor = LoadStatusColorSubMethod(arg.StatusId, SelectedDay); return s; }).ToList();

                                // A new collection around the same rows raises the list's change
                                // notification so the view rebinds.
                                UserWeeklyAvailabilityList = new ObservableCollection<UserWeeklyAvailabilityModel>(UserWeeklyAvailabilityList);
                            }

                            if (!IsSingleDayVisible && IsMultiDayRangeVisible)
                            {
                               // The whole week is reloaded because a range can touch several
                               // days, including days outside the week on screen. Passing true
                               // leaves the team rows as they were.
                               await LoadUserWeeklyAvailability(true);

                                if (StatusData != null && StatusData.Any())
                                {
                                    var item = StatusData.FirstOrDefault(x => x.StatusId == arg.StatusId);
                                    
                                    if(item != null)
                                    {
                                        MultiDaySelectedStatus = item.StatusName;
                                    }
                                }

                                string languagePreference = Shared.Instance.User.LanguagePreference.ToLower();

                                if (!string.IsNullOrWhiteSpace(languagePreference) && languagePreference.Equals("en-us"))
                                {
                                    SelectedMultiDayFromDate = FromDate.ToString("MMM dd yyyy");

                                    SelectedMultiDayToDate = ToDate.ToString("MMM dd yyyy");
                                }
                                else
                                {
                                    SelectedMultiDayFromDate = FromDate.ToString("ddd dd MMMM yyyy");
                                    
                                    SelectedMultiDayToDate = ToDate.ToString("ddd dd MMMM yyyy");
                                }

                                // Date parts only: FromDate on the 3rd at 18:00 and ToDate on the
                                // 5th at 09:00 still give 2 days.
                                TimeSpan difference = ToDate.Date - FromDate.Date;

                                MultiDayCount = difference.Days;
                            }

                            // Clearing the gate lets the next tap open a popup again.
                            IsMultipleClick = false;

                            SetPopupActive = false;

                            await PopupNavigation.PopAsync(true);

                            // A range whose ends fall on the same date gives a count of 0 and
                            // closes without a summary.
                            if (!IsSingleDayVisible && IsMultiDayRangeVisible && MultiDayCount > 0)
                            {
                                await PopupNavigation.Instance.PushAsync(new MultiDaySummaryPopup(this), true);

                                MultiDayConfirmationPopupActive = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;

                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Marks the summary closed, then pops the top popup.
        /// </summary>
        async Task MultiDaySummaryCloseAsync()
        {
            MultiDayConfirmationPopupActive = false;

            await PopupNavigation.PopAsync(true);
        }

        /// <summary>
        /// Opens the single-day popup for a tapped row, with the row's current status highlighted.
        /// Days before today are ignored.
        /// </summary>
        async Task SetStatusAsyc(UserWeeklyAvailabilityModel arg)
        {
            DateTime currentDate = DateTime.Today;

            // Rows hold midnight dates derived from CurrentWeekMonday, and DateTime.Today is
            // midnight too, so today's row compares equal and is allowed.
            if(DateTime.Compare(arg.CurrentDate, currentDate) < 0)
            {
                return;
            }

            // While a popup is open, further taps are ignored.
            if (arg != null && !IsMultipleClick)
            {
                IsSingleDayVisible = true;

                IsMultiDayRangeVisible = false;

                IsMultipleClick = true;

                // Every status gets the neutral border and a hidden icon first. ToList forces the
                // side-effecting Select.
                StatusData.Select(x => { x.BorderStatusColor = Color.FromHex("#D5D8DF"); x.IsIconVisible = false; return x; }).ToList();

                // Then the day's current status is marked. A day with status 0 matches nothing and
                // stays unmarked.
                StatusData.Where(x => x.StatusId == arg.CurrentDayStatus).Select(x => { x.BorderStatusColor = Color.FromHex("#F79866"); x.IsIconVisible = true; return x; }).ToList();

                SelectedDay = arg.Dayoftheweek;

                SelectedStatusDate = arg.CurrentDate;

                CurrentStatusId = arg.CurrentDayStatus;

                // SetPopupActive is set before the label is formatted and the popup is pushed.
                SetPopupActive = true;

                string languagePreference = Shared.Instance.User.LanguagePreference.ToLower();

                // The day number comes from int.ToString, so it has no leading zero: the 7th reads
                // month, "7", year for en-us and "7", month, year otherwise.
                if (!string.IsNullOrWhiteSpace(languagePreference) && languagePreference.Equals("en-us"))
                {
                    StatusDate = SelectedStatusDate.ToString("MMM") + " " + arg.CurrentDay.ToString() + " " + arg.CurrentDate.ToString("yyyy");
                }
                else
                {
                    StatusDate = arg.CurrentDay.ToString() + " " + SelectedStatusDate.ToString("MMM") + " " + arg.CurrentYear.ToString();
                }

                // The popup binds to this view model.
                await PopupNavigation.Instance.PushAsync(new SetStatusPopup(this), true);
            }
        }

        /// <summary>
        /// Opens the popup in range mode, with both dates reset to now and no status marked.
        /// </summary>
        async Task SetMultiDayStatusAsyc()
        {
            if (!IsMultipleClick)
            {
                IsMultipleClick = true;

                IsSingleDayVisible = false;

                IsMultiDayRangeVisible = true;

                // Both ends start on today's date, so saving without changing them gives a count
                // of 0.
                FromDate = DateTime.Now;

                ToDate = DateTime.Now;

                // Unlike the single-day path, no current status is marked, because a range has no
                // single status.
                StatusData.Select(x => { x.BorderStatusColor = Color.FromHex("#D5D8DF"); x.IsIconVisible = false; return x; }).ToList();

                SetPopupActive = true;

                string languagePreference = Shared.Instance.User.LanguagePreference.ToLower();

                if (!string.IsNullOrWhiteSpace(languagePreference) && languagePreference.Equals("en-us"))
                {
                    FromDateFormatforPopup = FromDate.ToString("MMM dd yyyy");

                    ToDateFormatforPopup = ToDate.ToString("MMM dd yyyy");
                }
                else
                {
                    // In a custom format the "/" is the culture's date separator, so the text can
                    // show another separator.
                    FromDateFormatforPopup = FromDate.ToString("dd/MMM/yyyy");

                    ToDateFormatforPopup = ToDate.ToString("dd/MMM/yyyy");
                }

               await PopupNavigation.Instance.PushAsync(new SetStatusPopup(this), true);
            }
        }

        /// <summary>
        /// Moves the shown week back seven days and reloads it, rebuilding the team rows as well.
        /// </summary>
        async Task PreviousAsyc()
        {
            // The start date is taken from Monday before Monday moves, so both end up seven days
            // earlier and equal.
            CurrentWeekStartDate = CurrentWeekMonday.AddDays(-7);

            CurrentWeekMonday = CurrentWeekMonday.AddDays(-7);

            CurrentWeekSunday = CurrentWeekSunday.AddDays(-7);

            // Same label rules as the initial load.
            string languagePreference = Shared.Instance.User.LanguagePreference.ToLower();

            if (!string.IsNullOrWhiteSpace(languagePreference) && languagePreference.Equals("en-us"))
            {
                DateLabel = CurrentWeekSunday.ToString("MMM") + " " + CurrentWeekMonday.ToString("dd") + " - " + CurrentWeekSunday.ToString("dd") + " " + CurrentWeekSunday.ToString("yyyy");
            }
            else
            {
                DateLabel = CurrentWeekMonday.ToString("dd") + " - " + CurrentWeekSunday.ToString("dd") + " " + CurrentWeekSunday.ToString("MMM yy");
            }

            // Rapid taps each start a request, and the version check applies only the newest
            // response.
            await LoadUserWeeklyAvailability();
        }

        /// <summary>
        /// Moves the shown week forward seven days and reloads it. It mirrors PreviousAsyc with +7.
        /// </summary>
        async Task NextAsyc()
        {
            CurrentWeekStartDate = CurrentWeekMonday.AddDays(7);

            CurrentWeekMonday = CurrentWeekMonday.AddDays(7);

            CurrentWeekSunday = CurrentWeekSunday.AddDays(7);

            string languagePreference = Shared.Instance.User.LanguagePreference.ToLower();

            if (!string.IsNullOrWhiteSpace(languagePreference) && languagePreference.Equals("en-us"))
            {
                DateLabel = CurrentWeekSunday.ToString("MMM") + " " + CurrentWeekMonday.ToString("dd") + " - " + CurrentWeekSunday.ToString("dd") + " " + CurrentWeekSunday.ToString("yyyy");
            }
            else
            {
                DateLabel = CurrentWeekMonday.ToString("dd") + " - " + CurrentWeekSunday.ToString("dd") + " " + CurrentWeekSunday.ToString("MMM yy");
            }

            await LoadUserWeeklyAvailability();
        }

        /// <summary>
        /// Returns the display color of a day's status. It reads the status the same way as
        /// GetStatusbyDays, then resolves it through LoadStatusColorSubMethod. If neither branch
        /// applies, or the day name is unknown, it returns new Color() unchanged.
        /// </summary>
        Color LoadStatusColor(WeeklyAvailabilityResponse weeklyAvailability, string dayoftheWeek, bool isTeamMemberWeekly = false, string teamMemberAppuserId = null)
        {
            Color color = new Color();

            // The team branch relies on every passed id existing among the members, as in
            // GetStatusbyDays.
            if (isTeamMemberWeekly && weeklyAvailability != null && weeklyAvailability.Team != null && weeklyAvailability.Team.TeamMember.Any())
            {
                switch (dayoftheWeek)
                {
                    case "Monday":
                        var monday = weeklyAvailability.Team.TeamMember.FirstOrDefault(x => x.TeamMemberAppUserId == teamMemberAppuserId).Monday;
                        color = LoadStatusColorSubMethod(monday, dayoftheWeek);
                        break;
                    case "Tuesday":
                        var tuesday = weeklyAvailability.Team.TeamMember.FirstOrDefault(x => x.TeamMemberAppUserId == teamMemberAppuserId).Tuesday;
                        color = LoadStatusColorSubMethod(tuesday, dayoftheWeek);
                        break;
                    case "Wednesday":
                        var wednesday = weeklyAvailability.Team.TeamMember.FirstOrDefault(x => x.TeamMemberAppUserId == teamMemberAppuserId).Wednesday;
                        color = LoadStatusColorSubMethod(wednesday, dayoftheWeek);
                        break;
                    case "Thursday":
                        var thursday = weeklyAvailability.Team.TeamMember.FirstOrDefault(x => x.TeamMemberAppUserId == teamMemberAppuserId).Thursday;
                        color = LoadStatusColorSubMethod(thursday, dayoftheWeek);
                        break;
                    case "Friday":
                        var friday = weeklyAvailability.Team.TeamMember.FirstOrDefault(x => x.TeamMemberAppUserId == teamMemberAppuserId).Friday;
                        color = LoadStatusColorSubMethod(friday, dayoftheWeek);
                        break;
                    case "Saturday":
                        var saturday = weeklyAvailability.Team.TeamMember.FirstOrDefault(x => x.TeamMemberAppUserId == teamMemberAppuserId).Saturday;
                        color = LoadStatusColorSubMethod(saturday, dayoftheWeek);
                        break;
                    case "Sunday":
                        var sunday = weeklyAvailability.Team.TeamMember.FirstOrDefault(x => x.TeamMemberAppUserId == teamMemberAppuserId).Sunday;
                        color = LoadStatusColorSubMethod(sunday, dayoftheWeek);
                        break;
                    default:
                        break;
                }
            }
            else if (!isTeamMemberWeekly)
            {
                if (weeklyAvailability != null)
                {
                    switch (dayoftheWeek)
                    {
                        case "Monday":
                            color = LoadStatusColorSubMethod(weeklyAvailability.Monday, dayoftheWeek);
                            break;
                        case "Tuesday":
                            color = LoadStatusColorSubMethod(weeklyAvailability.Tuesday, dayoftheWeek);
                            break;
                        case "Wednesday":
                            color = LoadStatusColorSubMethod(weeklyAvailability.Wednesday, dayoftheWeek);
                            break;
                        case "Thursday":
                            color = LoadStatusColorSubMethod(weeklyAvailability.Thursday, dayoftheWeek);
                            break;
                        case "Friday":
                            color = LoadStatusColorSubMethod(weeklyAvailability.Friday, dayoftheWeek);
                            break;
                        case "Saturday":
                            color = LoadStatusColorSubMethod(weeklyAvailability.Saturday, dayoftheWeek);
                            break;
                        case "Sunday":
                            color = LoadStatusColorSubMethod(weeklyAvailability.Sunday, dayoftheWeek);
                            break;
                        default:
                            break;
                    }
                }
            }

            // With status 0 the result is the light grey from LoadStatusColorSubMethod, not new
            // Color().
            return color;
        }

        /// <summary>
        /// Maps status ids 1 to 4 to the hex colors in StatusData and everything else, including 0,
        /// to light grey (238, 238, 238). A listed id with no entry in StatusData returns new
        /// Color().
        /// </summary>
        Color LoadStatusColorSubMethod(int statusId, string dayoftheWeek)
        {
            Color color = new Color();

            try
            {
                // Each case looks up only its own id, so the result depends on StatusData being
                // filled first.
                switch (statusId)
                {
                    case 1:
                        var status1 = StatusData.FirstOrDefault(x => x.StatusId == 1);
                        
                        if (status1 != null)
                        {
                            color = Color.FromHex(status1.StatusColorCode);
                        }

                        break;
                    case 2:
                        var status2 = StatusData.FirstOrDefault(x => x.StatusId == 2);
                        
                        if (status2 != null)
                        {
                            color = Color.FromHex(status2.StatusColorCode);
                        }

                        break;
                    case 3:
                        var status3 = StatusData.FirstOrDefault(x => x.StatusId == 3);
                        
                        if (status3 != null)
                        {
                            color = Color.FromHex(status3.StatusColorCode);
                        }
                        
                        break;
                    case 4:
                        var status4 = StatusData.FirstOrDefault(x => x.StatusId == 4);
                        
                        if (status4 != null)
                        {
                            color = Color.FromHex(status4.StatusColorCode);
                        }
                        
                        break;
                    // Ids outside 1 to 4, such as 0 for a day without a status, are drawn light
                    // grey.
                    default:
                        color = Color.FromRgb(238, 238, 238);
                        break;
                }
            }
            catch (Exception ex)
            {
                // A hex code Color.FromHex cannot parse, or any other failure, also falls back to
                // light grey, and the error is reported.
                color = Color.FromRgb(238, 238, 238);

                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }

            return color;
        }
        #endregion

        #region Logic

        /// <summary>
        /// Picks a random light color for initials badges.
        /// </summary>
        Color RandomColor()
        {
            Random random = new Random();

            // Random.Next excludes its upper bound, so each channel lies between 200 and 255
            // inclusive, which keeps the color pale.
            int red = random.Next(200, 256);

            int green = random.Next(200, 256);

            int blue = random.Next(200, 256);

            return Color.FromRgb(red, green, blue);
        }

        #endregion
    }
}
