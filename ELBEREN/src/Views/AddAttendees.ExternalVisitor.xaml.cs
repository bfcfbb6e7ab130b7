/*
 * Handles the external-visitor part of the attendee page: it validates the visitor form, adds the
 * visitor through the view model and lists the result among the selected attendees, then moves on
 * to booking or services. The validation in AddExtUser_Clicked runs first, then a
 * participant-count check against Shared.Instance, and only then
 * CommomExternalAttendeenotexistingUserLogicMethod, which builds the list entry through
 * AssignSelectedAttendee. Continue_Clicked and Service_Clicked copy ViewModel.SelectedAttendees
 * into Shared.Instance.SelectedAttendeesList before leaving the page, so later pages read the
 * attendees from that shared singleton. The text-changed and focus handlers adjust red borders,
 * messages and panel visibility while the user types.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.AppCenter.Crashes;
using ELBEREN.Models;
using ELBEREN.Models.Booking;
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Version = System.Version;
namespace ELBEREN.Views
{
    public partial class AddAttendees : ContentPage
    {
        /// <summary>
        /// Puts the page back into its plain search state: both colleague search panels close, the
        /// main search form and back button return, the shared colleague-search criteria are
        /// cleared and the external visitor form is emptied, un-highlighted and hidden along with
        /// both validation messages.
        /// </summary>
        private void OnCancelColleagueSearch()
        {
            searchIntColleague.Unfocus();
            searchExtColleague.Unfocus();
            this.IntColleaguePanelDialog.IsVisible = false;
            this.ExtColleaguePanelDialog.IsVisible = false;
            searchForm.IsVisible = true;
            NavigationPage.SetHasBackButton(this, true);
            txtSearchIntColleague.Text = "";
            txtSearchExtColleague.Text = "";
            this.searchIntColleague.Text = "";
            this.searchExtColleague.Text = "";
            Models.Shared.Instance.SearchCriteria.IsColleagueSearch = false;
            Models.Shared.Instance.SearchCriteria.ColleagueName = "";
            lblCancelColleagueIntSearch.Text = this.btnCanelText;
            lblCancelColleagueExtSearch.Text = this.btnCanelText;
            ExtFirstName.BackgroundColor = Color.White;
            ExtEmail.BackgroundColor = Color.White;
            ExtLastName.BackgroundColor = Color.White;
            ExtFirstName.Text = "";
            ExtLastName.Text = "";
            ExtEmail.Text = "";
            ExtCompany.Text = "";
            ViewModel.FirstNameBorderColor = Color.Default;
            ViewModel.LastNameBorderColor = Color.Default;
            ViewModel.EmailBorderColor = Color.Default;
            ViewModel.CompanyBorderColor = Color.Default;
            ExtUserAddLayout.IsVisible = false;
            stackExtUser1.IsVisible = false;
            MandatoryGenericmessagestack.IsVisible = false;
            MandatoryEmailmessagestack.IsVisible = false;
        }

        /// <summary>
        /// The close and cancel labels of both search panels.
        /// </summary>
        private void Close_Tapped(object sender, EventArgs e)
        {
            OnCancelColleagueSearch();
        }

        /// <summary>
        /// Counterpart of DisableFrame; the two switch a frame and its picker together, with the
        /// white or light-gray background showing which state the frame is in.
        /// </summary>
        private void EnableFrame(Frame frame, Picker picker)
        {
            frame.IsEnabled = true;
            frame.BackgroundColor = Color.White;
            picker.IsEnabled = true;
        }

        private void DisableFrame(Frame frame, Picker picker)
        {
            frame.IsEnabled = false;
            frame.BackgroundColor = Color.LightGray;
            picker.IsEnabled = false;
        }
        private async void AddExtUser_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Two separate flags are kept so that the message shown can tell a bad e-mail
                // format apart from empty required fields.
                bool isMandatoryFieldMissing = false;
                bool isEmailInvalid = false;
                MandatoryGenericmessagestack.IsVisible = false;
                MandatoryEmailmessagestack.IsVisible = false;
                // Borders and messages are reset first so that a field fixed since the last
                // attempt loses its red highlight.
                ViewModel.FirstNameBorderColor = Color.Default;
                ViewModel.LastNameBorderColor = Color.Default;
                ViewModel.EmailBorderColor = Color.Default;
                if (string.IsNullOrEmpty(ExtFirstName.Text) || ExtFirstName.Text.Length == 0)
                {
                    ViewModel.FirstNameBorderColor = Color.Red;
                    isMandatoryFieldMissing = true;
                }
                if (string.IsNullOrEmpty(ExtLastName.Text) || ExtLastName.Text.Length == 0)
                {
                    ViewModel.LastNameBorderColor = Color.Red;
                    // All mandatory-field failures share this one flag, so that
                    // a single generic message covers last name, e-mail and company too.
                    isMandatoryFieldMissing = true;
                }
                // E-mail and company are only required when the shared settings ask for them;
                // otherwise only first and last name are checked.
                if (Shared.Instance.IsValidateExternalAttendeeEmail)
                {
                    // The outer test passes for any text, so the inner branch decides: blank or
                    // whitespace-only text counts as a missing required field, while any other
                    // text must match the pattern.
                    if (string.IsNullOrEmpty(ExtEmail.Text) || ExtEmail.Text.Length > 0)
                    {
                        string email = ExtEmail.Text;
                        if (!string.IsNullOrWhiteSpace(email))
                        {
                            // The match is not anchored, so it succeeds when any part of the text
                            // looks like an address; the 250 ms timeout makes a slow match throw
                            // RegexMatchTimeoutException, which the catch below records.
                            bool isValid = Regex.IsMatch(email, @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*",
                                RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
                            if (!isValid)
                            {
                                ViewModel.EmailBorderColor = Color.Red;
                                isEmailInvalid = true;
                            }
                        }
                        else
                        {
                            ViewModel.EmailBorderColor = Color.Red;
                            isMandatoryFieldMissing = true;
                        }
                    }
                }

                if (Shared.Instance.IsValidateExternalAttendeeCompany)
                {
                    if (string.IsNullOrEmpty(ExtCompany.Text) || ExtCompany.Text.Length == 0)
                    {
                        ViewModel.CompanyBorderColor = Color.Red;
                        isMandatoryFieldMissing = true;
                    }
                }

                // When fields are missing and the e-mail is malformed at the same time, only the
                // generic required-fields message is shown; the e-mail message appears only once
                // everything required is filled in.
                if (isMandatoryFieldMissing && isEmailInvalid)
                {
                    MandatoryGenericmessagestack.IsVisible = true;
                    ViewModel.RequiredGenericStringText = ViewModel.MadatoryValidationText;
                    return;
                }
                if (!isMandatoryFieldMissing && isEmailInvalid)
                {
                    MandatoryEmailmessagestack.IsVisible = true;
                    ViewModel.RequiredEmailStringText = ViewModel.EmailValidationText;
                    return;
                }
                if (isMandatoryFieldMissing)
                {
                    MandatoryGenericmessagestack.IsVisible = true;
                    ViewModel.RequiredGenericStringText = ViewModel.MadatoryValidationText;
                    return;
                }

                // Convert.ToInt32 parses the shared maximum, so it must hold an integer. Example:
                // with a maximum of "5" and 5 attendees already selected, the hard limit blocks
                // adding a sixth; an attendee list that is null counts as 0.
                if(ViewModel != null && Shared.Instance.BRESetting.NotMoreThanCovers && !string.IsNullOrWhiteSpace(Shared.Instance.MaxParticipantCount) && (ViewModel.SelectedAttendees?.Count ?? 0) >= Convert.ToInt32(Shared.Instance.MaxParticipantCount))
                {
                    await DisplayAlert(MessageConstants.Alert_Heading, string.Format(GeneralConstants.ATTENDEESHOULDNOTEXISTMESSAGE, Shared.Instance.MaxParticipantCount), MessageConstants.Alert_Ok);
                    return;
                }
                else if(ViewModel != null && !Shared.Instance.BRESetting.NotMoreThanCovers && Shared.Instance.BRESetting.WarnIfMoreThanCovers && !string.IsNullOrWhiteSpace(Shared.Instance.MaxParticipantCount) && (ViewModel.SelectedAttendees?.Count ?? 0) >= Convert.ToInt32(Shared.Instance.MaxParticipantCount))
                {
                    if (await DisplayAlert(MessageConstants.Alert_Heading, string.Format(GeneralConstants.ATTENDEESHOULDNOTEXISTWARNINGMESSAGE, Shared.Instance.MaxParticipantCount), MessageConstants.Alert_Ok,MessageConstants.Alert_Cancel))
                    {
                        await CommomExternalAttendeenotexistingUserLogicMethod();
                    }              
                }
                else
                {
                     await CommomExternalAttendeenotexistingUserLogicMethod();
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the add call awaited below, is recorded with
                // App Center Crashes and not shown to the user.
                Crashes.TrackError(ex);
            }

        }

        private async System.Threading.Tasks.Task CommomExternalAttendeenotexistingUserLogicMethod()
        {
            AddExternalUser user = new AddExternalUser();
            user.FirstName = ExtFirstName.Text;
            user.LastName = ExtLastName.Text;
            user.CompanyName = ExtCompany.Text;
            user.Email = ExtEmail.Text;
            user.LoggedInUserId = Shared.Instance.User.AppUserId;
            user.AddedBy = Shared.Instance.User.DisplayName; ;
            user.IsNew = true;

            // The attendee list entry is built from the response returned by the view model, not
            // from the values typed into the form.
            var finalResult = await ViewModel.AddExtUser();
            if (finalResult != null)
            {
                // The collection is created lazily so that AssignSelectedAttendee can add to it
                // even when no attendee was selected before.
                if (ViewModel.SelectedAttendees == null)
                {
                    ViewModel.SelectedAttendees = new System.Collections.ObjectModel.ObservableCollection<SelectedAttendeesList>();
                }
                AssignSelectedAttendee(finalResult);
                // The form is cleared only on success; on a null result the typed values stay so
                // the user can try again.
                ExtFirstName.Text = "";
                ExtLastName.Text = "";
                ExtEmail.Text = "";
                ExtCompany.Text = "";
            }
        }

        /// <summary>
        /// Builds the display text as last name, first name, then " - (company)" and " - email"
        /// when present. Example: first name F, last name L, company C, e-mail E gives "L F - (C) -
        /// E"; with no first name the text starts without a name, as " - (C) - E".
        /// </summary>
        private void AssignSelectedAttendee(AddExternalUserResponse res)
        {
            string Name = string.Empty;
            if (res != null && !string.IsNullOrEmpty(res.FirstName) && !string.IsNullOrEmpty(res.LastName))
            {
                Name = res.LastName + " " + res.FirstName;
            }
            if (res != null && !string.IsNullOrEmpty(res.CompanyName))
            {
                Name = Name + " - (" + res.CompanyName + ")";
            }
            if (res != null && !string.IsNullOrEmpty(res.Email))
            {
                Name = Name + " - " + res.Email;
            }
            // The visitor id and the "Visitor" user type go with the display text, and the full
            // text is stored in FirstName; the caller passes only non-null responses.
            ViewModel.SelectedAttendees.Add(new SelectedAttendeesList() { Id = res.VisitorId, FirstName = Name, UserType="Visitor" });
        }

        /// <summary>
        /// Switches from the suggestion list to the empty add-visitor form.
        /// </summary>
        private void AddExtUser1_Clicked(object sender, EventArgs e)
        {
            try
            {
                ExtUserAddLayout.IsVisible = true;
                ExtColleagueList.IsVisible = false;
                stackExtUser1.IsVisible = false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private async void Continue_Clicked(object sender, EventArgs e)
        {
            // The resource detail view model comes from the service locator and is given the
            // current resource before any navigation.
            ResourceDetailViewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<ResourceDetailViewModel>();
            ResourceDetailViewModel.Resource = ViewModel.Resource;
            Shared.Instance.SelectedAttendeesList = ViewModel.SelectedAttendees;
            // Nothing happens when the web app version is blank. System.Version compares part by
            // part, so a server at or above the required version always opens the booking page;
            // only older servers running floor-plan-to-mobile services book directly.
            if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
            {
                Version currentWebVersion = new Version(Shared.Instance.WebAppVersion);
                Version webVersionReq = new Version(GeneralConstants.AppVersion_V8200);
                if (currentWebVersion >= webVersionReq)
                {
                    await Navigation.PushAsync(new ResourceBooking(ViewModel.Resource));
                }
                else if (Shared.Instance.IsFPToMobileServices)
                {
                    SubmitBooking(Shared.Instance.FloorPlanToMobile.Title); //Send FloorPlanToMobile title
                }
                else
                {
                    await Navigation.PushAsync(new ResourceBooking(ViewModel.Resource));
                }
            }
        }

        /// <summary>
        /// Books straight from this page with a title from the floor plan, filling the detail view
        /// model as the booking confirmation page expects it.
        /// </summary>
        async void SubmitBooking(string bookingTitle)
        {
            ViewModel.IsBusy = true;
            ResourceDetailViewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<ResourceDetailViewModel>();
            ResourceDetailViewModel.Resource = ViewModel.Resource;
            ResourceDetailViewModel.BookingTitle = bookingTitle;
            TimeSpanToTimeStringConverter converter = new TimeSpanToTimeStringConverter();
            // The booking time is the start and end of the shared search criteria, each in device
            // time format, joined as "start-end".
            ResourceDetailViewModel.BookingTime = converter.ConvertTimeSpanToDeviceTime(Shared.Instance.SearchCriteria.StartTime) + "-" + converter.ConvertTimeSpanToDeviceTime(Shared.Instance.SearchCriteria.EndTime);
            int autoAddonsCount = (Shared.Instance.ResourceAutoAddonsList != null && Shared.Instance.ResourceAutoAddonsList.Count > 0) ? Shared.Instance.ResourceAutoAddonsList.Count : 0;
            // Selected add-ons and automatic add-ons are added together; for example 2 selected
            // and 1 automatic give 3, and a null add-on list counts as 0.
            ResourceDetailViewModel.AddonCount = Shared.Instance.Addons == null ? autoAddonsCount : Shared.Instance.Addons.Count() + autoAddonsCount;
            try
            {
                if (Shared.Instance.IsFPToMobileServices)
                {
                    bool bookingSuccessMsg = await ResourceDetailViewModel.BookResource();
                    if (bookingSuccessMsg)
                    {
                        ViewModel.IsBusy = false;
                        //If all the steps successful, we finally call BookingConfirmationPage
                        Application.Current.MainPage = new BookingConfirmation(ResourceDetailViewModel, false);
                    }
                    else
                    {
                        ViewModel.IsBusy = false;
                        await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Booking_BookError, MessageConstants.Alert_Ok);
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            // Reached after every path, including a tracked exception, so the busy indicator is
            // always turned off.
            ViewModel.IsBusy = false;
        }

        private async void Service_Clicked(object sender, EventArgs e)
        {
            Shared.Instance.SelectedAttendeesList = ViewModel.SelectedAttendees;
            if (Shared.Instance.User.CanBookAddon) //Added permission check for service
            {
                // Clearing the shared add-on list before opening the service page means it starts
                // without earlier picks.
                Shared.Instance.Addons = null;
                await Navigation.PushAsync(new ResourceService(ViewModel.Resource));
            }
            else
            {
                await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Service_Addons_NotAuthorized, MessageConstants.Alert_Ok);
            }
        }

        /// <summary>
        /// Emptying the field later does not bring back the red border; only typing text clears it
        /// and may hide the generic message.
        /// </summary>
        private void ExtFirstName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ExtFirstName.Text.Length > 0)
            {
                ViewModel.FirstNameBorderColor = Color.Default;
                CheckAllInputValuesEnteredMethod();
            }
        }

        private void ExtLastName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ExtLastName.Text.Length > 0)
            {
                ViewModel.LastNameBorderColor = Color.Default;
                CheckAllInputValuesEnteredMethod();
            }
        }

        /// <summary>
        /// Unlike the other fields, the e-mail border is reset on every change, including one that
        /// empties the field.
        /// </summary>
        private void ExtEmail_TextChanged(object sender, TextChangedEventArgs e)
        {
            ViewModel.EmailBorderColor = Color.Default;
            CheckAllInputValuesEnteredMethod();
        }

        private void ExtCompany_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ExtCompany.Text.Length > 0)
            {
                ViewModel.CompanyBorderColor = Color.Default;
                CheckAllInputValuesEnteredMethod();
            }
        }

        /// <summary>
        /// Reads the view model's values rather than the entry texts. The generic message is hidden
        /// when first and last name are both filled, or when a required company or required e-mail
        /// is filled, even if other required fields are still empty.
        /// </summary>
        private void CheckAllInputValuesEnteredMethod()
        {
            if ((ViewModel != null && !string.IsNullOrEmpty(ViewModel.FirstName) && !string.IsNullOrEmpty(ViewModel.LastName)) || (Shared.Instance.IsValidateExternalAttendeeCompany && !string.IsNullOrEmpty(ViewModel.CompanyName)) || (Shared.Instance.IsValidateExternalAttendeeEmail && !string.IsNullOrEmpty(ViewModel.Email)))
            {
                MandatoryGenericmessagestack.IsVisible = false;
            }
        }
        /// <summary>
        /// Focusing the search box shows the visitor suggestions and add option, but not while the
        /// add form is open.
        /// </summary>
        private void searchExtColleague_Focused(object sender, FocusEventArgs e)
        {
            if (!ExtUserAddLayout.IsVisible)
            {
                stackExtUser1.IsVisible = true;
                ExtColleagueList.IsVisible = true;
            }
        }
        /// <summary>
        /// Losing focus hides only the panel holding the add option; the suggestion list keeps its
        /// current visibility.
        /// </summary>
        private void searchExtColleague_Unfocused(object sender, FocusEventArgs e)
        {
            stackExtUser1.IsVisible = false;
        }

    }
}
