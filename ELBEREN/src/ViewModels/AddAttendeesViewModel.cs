/*
 * Backs the add-attendees page. It seeds the attendee list from Shared.Instance with the signed-in
 * user at its head, and it uses the web app version to decide whether the external-visitor option
 * is shown. It also exposes the label text, validation text and border colours that the page binds
 * to. Searching internal users, searching external visitors and saving a new external visitor each
 * post JSON through the injected IApiHelper held in _client. A failure in these calls is reported
 * to App Center Crashes and turned into an empty or default result rather than thrown.
 * DeleteCommand removes the tapped row from SelectedAttendees.
 */
using ELBEREN.Contracts;
using ELBEREN.Models;
using ELBEREN.Services;
using ELBEREN.Utilities;
using ELBEREN.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ELBEREN.ViewModels
{
    public class AddAttendeesViewModel : BaseViewModel, INotifyPropertyChanged
    {
        private bool isExternalColleagueVisible;
        private int _attendees = 1;
        private string requiredGenericStringText = string.Empty;
        private string requiredEmailStringText = string.Empty;
        /// <summary>
        /// The validation border colours start at Color.Default and change only through their
        /// setters, which notify the bound entries.
        /// </summary>
        private Color firstNameBorderColor = Color.Default;
        private Color lastNameBorderColor = Color.Default;
        private Color emailBorderColor = Color.Default;
        private Color companyBorderColor = Color.Default;
        private string internalColleagueEmail;
        private string externalColleagueEmail;
        public string CancelText => GeneralConstants.CANCEL;
        public string SearchIntColleagueText => GeneralConstants.SearchIntColleagueText;
        public string SearchExtColleagueText => GeneralConstants.SearchExtColleagueText;
        public string LocationText => GeneralConstants.LOCATION;
        public string ResourceTypeText => GeneralConstants.RESOURCE_TYPE;
        public string SearchHereText => GeneralConstants.SEARCH_HERE;
        public string PageTitleText => GeneralConstants.AddText.ToUpper() + " " + GeneralConstants.ATTENDEES.ToUpper();
        public string AddServicesText => GeneralConstants.CAP_ADD_SERVICES;
        public string ContinueText => GeneralConstants.CAP_CONTINUE;
        public string ExtFirstNameText => GeneralConstants.FirstNameText;
        public string ExtLastNameText => GeneralConstants.LastNameText;
        public string ExtEmailText => GeneralConstants.EmailText;
        public string ExtCompanyText => GeneralConstants.CompanyText;
        public string MadatoryValidationText => GeneralConstants.RequiredValidation;
        public string EmailValidationText => GeneralConstants.EmailValidation;
        public string btnAddText => GeneralConstants.AddText.ToUpper();
        public string btnRemoveText => GeneralConstants.RemoveText;
        public string SelectedAttendeesListMsg => GeneralConstants.SelectedAttendeesListMessage;
        public Command<object> DeleteCommand { get; set; }
        /// <summary>
        /// Each setter in this class raises PropertyChanged with a literal name, so renaming a
        /// property means updating that string or bindings stop refreshing.
        /// </summary>
        public int Attendees
        {
            get
            {
                return _attendees;
            }
            set
            {
                _attendees = value;
                OnPropertyChanged("Attendees");
            }
        }
        public string RequiredGenericStringText
        {
            get
            {
                return requiredGenericStringText;
            }
            set
            {
                requiredGenericStringText = value;
                OnPropertyChanged("RequiredGenericStringText");
            }
        }
        public string RequiredEmailStringText
        {
            get
            {
                return requiredEmailStringText;
            }
            set
            {
                requiredEmailStringText = value;
                OnPropertyChanged("RequiredEmailStringText");
            }
        }
        public Color FirstNameBorderColor
        {
            get
            {
                return firstNameBorderColor;
            }
            set
            {
                firstNameBorderColor = value;
                OnPropertyChanged("FirstNameBorderColor");
            }
        }
        public Color LastNameBorderColor
        {
            get
            {
                return lastNameBorderColor;
            }
            set
            {
                lastNameBorderColor = value;
                OnPropertyChanged("LastNameBorderColor");
            }
        }
        public Color EmailBorderColor
        {
            get
            {
                return emailBorderColor;
            }
            set
            {
                emailBorderColor = value;
                OnPropertyChanged("EmailBorderColor");
            }
        }
        public Color CompanyBorderColor
        {
            get
            {
                return companyBorderColor;
            }
            set
            {
                companyBorderColor = value;
                OnPropertyChanged("CompanyBorderColor");
            }
        }
        public bool IsExternalColleagueVisible
        {
            get
            {
                return isExternalColleagueVisible;
            }
            set
            {
                isExternalColleagueVisible = value;
                OnPropertyChanged("IsExternalColleagueVisible");
            }
        }
        /// <summary>
        /// Search text shared by the form's entry and the open search panel's entry.
        /// </summary>
        public string InternalColleagueEmail
        {
            get
            {
                return internalColleagueEmail;
            }
            set
            {
                internalColleagueEmail = value;
                OnPropertyChanged("InternalColleagueEmail");
            }
        }
        public string ExternalColleagueEmail
        {
            get
            {
                return externalColleagueEmail;
            }
            set
            {
                externalColleagueEmail = value;
                OnPropertyChanged("ExternalColleagueEmail");
            }
        }
        /// <summary>
        /// The external-visitor form fields are read by AddExtUser. As plain auto-properties they
        /// raise no change notification, so values set in code do not show up in bound entries.
        /// </summary>
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CompanyName { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Backing list for SelectedAttendees. Both constructor branches assign it, so it is not
        /// null after construction.
        /// </summary>
        private ObservableCollection<SelectedAttendeesList> _selectedAttendeesList;
        public Resource Resource { get; set; }
        public bool IsSettingsLoaded { get; set; }
        public ObservableCollection<SelectedAttendeesList> SelectedAttendees
        {
            get
            {
                return _selectedAttendeesList;
            }
            set
            {
                _selectedAttendeesList = value;
                OnPropertyChanged("SelectedAttendees");
            }
        }

        public AddAttendeesViewModel(IApiHelper apiHelper)
        {
            // Converts the current UTC time into the user's time zone through the platform
            // IDeviceInfoService and stores the first tuple item in
            // Shared.Instance.UserSpecificDateTime.
            var deviceSpecificConvertedTime = DependencyService.Get<IDeviceInfoService>().GetLocalTime(DateTime.UtcNow, Shared.Instance.UserSpecificTimeZone);
            Shared.Instance.UserSpecificDateTime = deviceSpecificConvertedTime.Item1;
            this._client = apiHelper;
            ResourceTypeLabel = Shared.Instance.ResourceLabel;
            if (Shared.Instance.SelectedAttendeesList != null)
            {
                // Only the list is copied, so removals here leave
                // Shared.Instance.SelectedAttendeesList as it was. The user's own entry then goes
                // to index 0 with IsVisible false. For example, a shared list of two attendees
                // yields three rows, with the user first.
                SelectedAttendees = new ObservableCollection<SelectedAttendeesList>(Shared.Instance.SelectedAttendeesList);
                SelectedAttendees.Insert(0, new SelectedAttendeesList { Id = Shared.Instance.User.AppUserId, IsVisible = false });
            }
            else
            {
                SelectedAttendees = new ObservableCollection<SelectedAttendeesList>
                {
                    new SelectedAttendeesList { Id = Shared.Instance.User.AppUserId, IsVisible = false }
                };
            }
            DeleteCommand = new Command<object>(OnTapped);
            // With no WebAppVersion the flag keeps its default false. Otherwise, versions at or
            // above GeneralConstants.AppVersion_V8420 follow Shared.Instance.HideExternalVisitor,
            // and older versions always show the option. So HideExternalVisitor set true hides it
            // only on the newer servers.
            if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
            {
                // System.Version needs a dotted numeric string of two to four parts, and any other
                // WebAppVersion makes this constructor throw.
                System.Version wepApiVersion = new System.Version(Shared.Instance.WebAppVersion);
                System.Version v8_4_2_0 = new System.Version(GeneralConstants.AppVersion_V8420);
                if (wepApiVersion >= v8_4_2_0)
                {
                    if (Shared.Instance.HideExternalVisitor)
                    {
                        IsExternalColleagueVisible = false;
                    }
                    else
                    {
                        IsExternalColleagueVisible = true;
                    }
                }
                else
                {
                    this.IsExternalColleagueVisible = true;
                }
            }
        }
        private void OnTapped(object obj)
        {
            // A parameter that is not a SelectedAttendeesList casts to null, and Remove then finds
            // nothing to take out unless the list holds a null.
            var selectedItem = obj as SelectedAttendeesList;
            SelectedAttendees.Remove(selectedItem);
        }
        /// <summary>
        /// Saves the form fields as a new visitor, stamped with the signed-in user's id and display
        /// name. A null server reply is returned as null. An exception leaves the freshly created
        /// empty AddExternalUserResponse as the result.
        /// </summary>
        public async Task<AddExternalUserResponse> AddExtUser()
        {
            AddExternalUserResponse users = new AddExternalUserResponse();
            try
            {
                var postJsonObject = new AddExternalUser
                {
                    FirstName = FirstName,
                    LastName = LastName,
                    CompanyName = CompanyName,
                    Email = Email,
                    LoggedInUserId = Shared.Instance.User.AppUserId,
                    AddedBy = Shared.Instance.User.DisplayName,
                    IsNew = true
                };
                users = await _client.PostJsonAsync<dynamic, AddExternalUserResponse>("/api/Visitor/SaveVisitor", postJsonObject).ConfigureAwait(false);
                if (users != null)
                    return users;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            return users;
        }
        /// <summary>
        /// Searches app users by phrase, sending includeAllActiveUsers as false on every call. A
        /// failed or null reply becomes an empty list. More than 19 hits are cut to the first 20,
        /// so 25 results return 20 while exactly 20 pass through unchanged.
        /// </summary>
        public async Task<List<SearchUser>> SearchAppUser(string searchText)
        {
            List<SearchUser> users = new List<SearchUser>();
            try
            {
                var postJsonObject = new
                {
                    includeAllActiveUsers = false,
                    searchPhrase = searchText
                };
                users = await _client.PostJsonAsync<dynamic, List<SearchUser>>("/api/AppUser/SearchAppUsers", postJsonObject).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            if (users == null)
            {
                users = new List<SearchUser>();
            }
            if (users.Count > 19)
            {
                users = users.Take(20).ToList();
            }
            return users;
        }
        /// <summary>
        /// Looks up external visitors by phrase, always sending UserTimeZoneId as UTC. An exception
        /// keeps the initial new ExternalUsers and a null reply is replaced by a new one, so
        /// callers never receive null.
        /// </summary>
        public async Task<ExternalUsers> SearchExternalUsers(string searchText)
        {
            ExternalUsers users = new ExternalUsers();
            try
            {
                var postJsonObject = new
                {
                    searchPhrase = searchText,
                    UserTimeZoneId = "UTC"
                };
                users = await _client.PostJsonAsync<dynamic, ExternalUsers>("/api/Visitor/GetVisitorNameList", postJsonObject).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            if (users == null)
            {
                users = new ExternalUsers();
            }
            return users;
        }
    }
}
