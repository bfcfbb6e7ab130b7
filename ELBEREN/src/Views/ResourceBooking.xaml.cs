/*
 * Shows a single resource's booking details and lets the user confirm a new booking or an edit.
 * The constructor that takes a Resource gets a ResourceDetailViewModel from the service locator
 * and fills it from the resource and the shared Shared.Instance state. It then calls RoomBooking,
 * which may lock the title and place a blockout, and binds the page to the view model. OnAppearing
 * loads client matter and GL code lookups for newer web app versions. The confirm handler
 * validates the form, books or updates through the view model, and replaces the main page with a
 * confirmation; the handlers report exceptions to App Center instead of rethrowing.
 */
using CommonServiceLocator;
using Microsoft.AppCenter.Crashes;
using ELBEREN.CustomRenderers;
using ELBEREN.Models;
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Version = System.Version;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResourceBooking : ContentPage
    {
        /// <summary>
        /// Assigned only by the constructor that takes a Resource; the tap, text-changed and
        /// confirm handlers all read it, so they assume that constructor was used.
        /// </summary>
        ResourceDetailViewModel ViewModel;
        /// <summary>
        /// Builds the XAML elements, sets the back button title, attaches the confirm handler
        /// through a SingleClick wrapper, and sets up the code lookup list; the Resource
        /// constructor chains here first so every named element exists before it touches them.
        /// </summary>
        public ResourceBooking()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, GeneralConstants.BACK);

            #region Click
            this.confirmBooking.Clicked += new EventHandler(new SingleClick(this.confirmBooking_Clicked).Click);
            #endregion

            // Code lookup results are drawn by the template built in code; a tap selects the row.
            codeLookupList.ItemTemplate = CreateSearchResultTemplate();
            // ViewModel is read when the tap happens, not when the handler is attached, so the tap
            // reaches the instance the Resource constructor assigned later.
            codeLookupList.ItemTapped += (sender, e) => ViewModel.CodeLookupTappedCommand.Execute(e.Item);

            // Matches the preference after lowering it, so "DE-DE" matches while "de-LU" does not;
            // for these three German locales the start, hyphen and end time labels get smaller
            // fonts.
            if (Shared.Instance.User.LanguagePreference.ToLower().Equals("de-at") || Shared.Instance.User.LanguagePreference.ToLower().Equals("de-de") || Shared.Instance.User.LanguagePreference.ToLower().Equals("de-ch"))
            {
                StartTimeUpdated.FontSize = 12;
                StartEndTimeHifen.FontSize = 11;
                EndTimeUpdated.FontSize = 12;
            }
        }

        public ResourceBooking(Resource resourceDetail)
           : this()
        {
            try
            {
                Title.Focused += title_Focused;
                Notes.Focused += notes_Focused;

                Title.Unfocused += title_Unfocused;
                Notes.Unfocused += notes_Unfocused;

                // The resource is put on the view model before RoomBooking runs, because
                // RoomBooking and the title logic below read the view model's resource data.
                this.ViewModel = ServiceLocator.Current.GetInstance<ResourceDetailViewModel>();
                this.ViewModel.Resource = resourceDetail;

                TimeSpanToTimeStringConverter timeSpanToTimeStringConverter = new TimeSpanToTimeStringConverter();

                // The booking time is two device-format time strings joined by a hyphen, start
                // first and end second.
                this.ViewModel.BookingTime = timeSpanToTimeStringConverter.ConvertTimeSpanToDeviceTime(resourceDetail.StartTime) + "-" + timeSpanToTimeStringConverter.ConvertTimeSpanToDeviceTime(resourceDetail.EndTime);
                // The booking date comes from the shared search criteria, not from the resource as
                // passed in.
                this.ViewModel.Resource.BookingDate = Shared.Instance.SearchCriteria.BookingDate;
                this.ViewModel.BookingDateLongFormat = this.ViewModel.GetLongFormatDate(resourceDetail.BookingDate);
                // Counts automatic add-ons as zero when the list is null or empty.
                var AutoAddonsCount = (Shared.Instance.ResourceAutoAddonsList != null && Shared.Instance.ResourceAutoAddonsList.Count > 0) ? Shared.Instance.ResourceAutoAddonsList.Count : 0;
                // Adds the shared add-ons to the automatic ones: 2 add-ons and 3 automatic ones
                // give 5; a null add-on list and no automatic ones give 0.
                this.ViewModel.AddonCount = Shared.Instance.Addons == null ? AutoAddonsCount : Shared.Instance.Addons.Count() + AutoAddonsCount;

                // When participants are not allowed, both the capacity label and its count are
                // hidden.
                if (!Shared.Instance.IsAllowParticipants)
                {
                    capacity.IsVisible = false;
                    capacityCount.IsVisible = false;
                }

                // RoomBooking is async void and is not awaited. Its title work runs synchronously
                // before its first await, so the edit and floor plan titles set below replace any
                // default title it chose. The blockout request can still be running when the
                // constructor returns.
                RoomBooking(resourceDetail);

                // Bound only after the view model has been filled, so the first binding pass
                // already sees the time, date, add-on count and title.
                this.BindingContext = this.ViewModel;
                // Pressing return moves focus from the title to the notes, and from the notes to
                // the confirm button.
                Title.Completed += delegate
                {
                    Notes.Focus();
                };
                Notes.Completed += delegate
                {
                    confirmBooking.Focus();
                };

                #region codelookup
                // Both edit flags restore the title and notes kept in shared state. Only when
                // neither is set does a non-blank floor plan title fill the title, and in that
                // case the notes are left as they are.
                if (Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking)//EditBooking
                {
                    ViewModel.BookingTitle = Shared.Instance.EditBookingTitle;
                    ViewModel.BookingNotes = Shared.Instance.EditBookingNotes;
                }
                else if (Shared.Instance.IsEditBooking)
                {
                    ViewModel.BookingTitle = Shared.Instance.EditBookingTitle;
                    ViewModel.BookingNotes = Shared.Instance.EditBookingNotes;
                }
                else if (Shared.Instance.FloorPlanToMobile != null && !string.IsNullOrWhiteSpace(Shared.Instance.FloorPlanToMobile.Title))
                {
                    ViewModel.BookingTitle = Shared.Instance.FloorPlanToMobile.Title;
                }
                #endregion

                if (Shared.Instance.User.LanguagePreference.ToLower().Equals("de-at") || Shared.Instance.User.LanguagePreference.ToLower().Equals("de-de") || Shared.Instance.User.LanguagePreference.ToLower().Equals("de-ch"))
                {
                    StartTimeUpdated.FontSize = 12;
                    StartEndTimeHifen.FontSize = 11;
                    EndTimeUpdated.FontSize = 12;
                }


            }
            catch (Exception ex)
            {
                // A failure anywhere above is only logged, so the page can still appear with part
                // of its setup done.
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Runs on every appearance, so the lookups reload each time the page comes back into view.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
            {
                // System.Version compares each component as a number, so "8.10" is greater than
                // "8.2". A string with only one component, such as "8", throws here.
                Version currentversion = new Version(Shared.Instance.WebAppVersion);
                Version version_V8200 = new Version(GeneralConstants.AppVersion_V8200);

                #region Clent Matter and GL Code
                if (currentversion >= version_V8200)
                {
                    // An edit keeps the booking type of the booking being edited; a new booking
                    // uses the global Mobile_DefaultBookingType setting.
                    string _bookingTypeId = (Shared.Instance.IsEditBooking) ? Shared.Instance.SelectedResourceBookingTypeId : AppSettingHelper.GetGlobalSettingValueByKey("Mobile_DefaultBookingType");
                    await ViewModel.LoadClientMatterAndGLCodeLookupBasedonBookingorResourceType(_bookingTypeId);
                }
                #endregion
            }
        }

        /// <summary>
        /// Applies the title rules for the resource's space type and property, then blocks out the
        /// resource for a new booking.
        /// </summary>
        public async void RoomBooking(Resource resourceDetail)
        {
            try
            {
                // Stored first so the view model knows which property the booking belongs to.
                ViewModel.selectedResourcePropertyId = resourceDetail.PropertyId;

                string IsTitleDisplayedValue = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Shared.Instance.SpaceTypeId, resourceDetail.PropertyId, "Mobile_IsTitleDisplayed", false);
                string titleOption = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Shared.Instance.SpaceTypeId, resourceDetail.PropertyId, "Mobile_TitleOption", false).ToString();
                // The title is locked only when Mobile_IsTitleDisplayed is set and parses as
                // false. Convert.ToBoolean accepts only "true" or "false", in any case, so a value
                // such as "1" throws. The catch below then receives it, and the blockout step is
                // skipped.
                if (!string.IsNullOrEmpty(IsTitleDisplayedValue) && !Convert.ToBoolean(IsTitleDisplayedValue))
                {
                    // Title option 2 uses the floor plan title when the floor plan flag is set.
                    // Otherwise it uses the configured default title, or the display name when
                    // that is empty. Any other option uses the display name. Example: option "2",
                    // default title "" and no floor plan flag give DisplayName.
                    if (!string.IsNullOrEmpty(titleOption) && Convert.ToInt32(titleOption) == 2)
                    {
                        string defaultTitle = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Shared.Instance.SpaceTypeId, resourceDetail.PropertyId, "Mobile_DefaultTitle", false).ToString();
                        if (Shared.Instance.IsFPToMobileServices)
                        {
                            ViewModel.BookingTitle = Shared.Instance.FloorPlanToMobile.Title;
                        }
                        else { ViewModel.BookingTitle = (!string.IsNullOrEmpty(defaultTitle)) ? defaultTitle : ViewModel.DisplayName; }
                        // The locked title entry is disabled and greyed, and
                        // confirmBooking_Clicked still validates its text.
                        this.Title.IsEnabled = false;
                        this.Title.BackgroundColor = Color.LightGray;
                    }
                    else
                    {
                        ViewModel.BookingTitle = ViewModel.DisplayName;
                        this.Title.IsEnabled = false;
                        this.Title.BackgroundColor = Color.LightGray;
                    }
                }

                //Create Blockout 
                if (string.IsNullOrWhiteSpace(Shared.Instance.BookingId))
                {
                    // No booking id in shared state means a new booking, so the resource is
                    // blocked out; edits skip this step.
                    await ViewModel.BlockResource();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }


        /// <summary>
        /// Rebuilds the feature icon rows whenever the layout gets a new binding context. Icons go
        /// 15 to a horizontal row, so 32 icons give rows of 15, 15 and 2. If the sender is not a
        /// StackLayout, the exception lands in the catch.
        /// </summary>
        private void StackLayout_BindingContextChanged(object sender, EventArgs e)
        {
            try
            {
                StackLayout sLayout = sender as StackLayout;
                // Cleared first so that a second binding does not add a second set of rows.
                sLayout.Children.Clear();
                List<FeatureIcon> ls = sLayout.BindingContext as List<FeatureIcon>;
                if (ls != null && ls.Count > 0)
                {
                    int i = 0;
                    StackLayout parent = null;
                    foreach (FeatureIcon icon in ls)
                    {
                        // A new row starts at index 0, 15, 30 and so on. Because i starts at 0,
                        // parent is always set before the first icon is added.
                        if (i % 15 == 0)
                        {
                            var view = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };
                            view.Spacing = 5;
                            view.Margin = new Thickness(5);
                            parent = view;
                            sLayout.Children.Add(parent);
                        }
                        // An icon without a material icon name is loaded as an image from the
                        // API's FeatureIcons path. One with a name is drawn as a label in the
                        // Material font.
                        if (string.IsNullOrEmpty(icon.ResourceFeatureMaterialIconName))
                        {
                            parent.Children.Add(new Image()
                            {
                                VerticalOptions = LayoutOptions.Start,
                                HorizontalOptions = LayoutOptions.Center,
                                HeightRequest = 20,
                                WidthRequest = 20,
                                Aspect = Aspect.AspectFit,
                                Source = Shared.Instance.ApiUrl + "/api/Image/FeatureIcons/" + icon.ImageFileUrl
                            });
                        }
                        else
                        {
                            parent.Children.Add(new Label()
                            {
                                VerticalOptions = LayoutOptions.Start,
                                HorizontalOptions = LayoutOptions.Center,
                                HeightRequest = 20,
                                WidthRequest = 20,
                                Text = icon.ResourceFeatureMaterialIconName,
                                FontFamily = "Material"
                            });
                        }
                        i++;
                    }
                }
                else
                {
                    // Nothing in this method makes the feature section visible again after a later
                    // binding brings icons.
                    feature.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Collects every validation error before showing any of them, then books or updates only
        /// when the list is empty.
        /// </summary>
        async private void confirmBooking_Clicked(object sender, EventArgs e)
        {
            try
            {
                List<string> _listofError = new List<string>();
                if (string.IsNullOrWhiteSpace(this.Title.Text))
                {
                    _listofError.Add(MessageConstants.Booking_EnterTitle);
                }
                if (!string.IsNullOrWhiteSpace(this.Title.Text) && this.Title.Text.Length > ResourceDetailViewModel.MaxTitleLength)
                {
                    _listofError.Add(MessageConstants.Booking_MaxLengthTitle);
                }
                if (!string.IsNullOrWhiteSpace(this.Notes.Text) && this.Notes.Text.Length > ResourceDetailViewModel.MaxNotesLength)
                {
                    _listofError.Add(MessageConstants.Booking_MaxLengthNotes);
                }
                // A selected client matter whose Id is 0 counts as no selection.
                if (ViewModel.ClientMatterConfigurationData.FeatureEnabled)
                {
                    if (ViewModel.SelectedClientMatter == null || ViewModel.SelectedClientMatter.Id == 0)
                    {
                        _listofError.Add(MessageConstants.ClientMatter_Validation);
                    }
                }

                if (ViewModel.CodeLookupConfigurationData.FeatureEnabled)
                {
                    if (ViewModel.SelectedCodeLookup == null || ViewModel.SelectedCodeLookup.Id == 0)
                    {
                        _listofError.Add(MessageConstants.CodeLookup_Validation);
                    }
                }

                if (_listofError.Count > 0)
                {
                    int index = 1;
                    // Two or more errors are numbered, each on its own line, e.g. "1. A⏎2. B⏎",
                    // using the captured index that the lambda increments. A single error is shown
                    // as it is.
                    string erros = _listofError.Count > 1 ? _listofError.Aggregate("", (m1, m2) => $"{m1}{index++}. {m2}{Environment.NewLine}") : _listofError.FirstOrDefault();
                    await Application.Current.MainPage.DisplayAlert(MessageConstants.Alert_Heading, erros, MessageConstants.Alert_Ok);
                }
                else
                {
                    // When no web app version is known, neither booking call is made and no
                    // message is shown.
                    if (!string.IsNullOrWhiteSpace(Shared.Instance.WebAppVersion))
                    {
                        Version currentversion = new Version(Shared.Instance.WebAppVersion);
                        Version version_V8200 = new Version(GeneralConstants.AppVersion_V8200);
                        Version version_V9100 = new Version(GeneralConstants.AppVersion_V9100);
                        // Below the V8200 version, confirming always creates a new booking, even
                        // when the edit flags are set.
                        if (currentversion >= version_V8200)
                        {
                            // Both edit flags run the same update path on the shared selected
                            // resource item.
                            if (Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking)//Edit Booking
                            {
                                var UpdateResource = await ViewModel.UpdateBooking(Shared.Instance.SelectedResourceItem);
                                if (UpdateResource)
                                {
                                    Shared.Instance.SelectedAttendeesList = null;
                                    this.backToSearch.IsVisible = false;

                                    // For V9100 and later, when the time zone check flag is off
                                    // and the property's time zone differs from the user's, the
                                    // confirmation shows the property's start and end times.
                                    if (currentversion >= version_V9100 && !Shared.Instance.IsTimeZoneCheck && Shared.Instance.SelectedPropertyTimeZoneId != Shared.Instance.UserSpecificTimeZone)
                                    {
                                        ViewModel.Resource.StartTimeUpdated = Shared.Instance.SelectedPropertyStartTime;
                                        ViewModel.Resource.EndTimeUpdated = Shared.Instance.SelectedPropertyEndTime;
                                    }

                                    // Replacing MainPage drops the whole navigation stack. The
                                    // confirmation page gets the same view model.
                                    Application.Current.MainPage = new BookingConfirmation(ViewModel, false);
                                }
                                else
                                {
                                    Shared.Instance.SelectedAttendeesList = null;
                                    // On failure the attendee list is still cleared, and the
                                    // back-to-search button is shown so the user can leave.
                                    await this.DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Booking_BookError, MessageConstants.Alert_Ok);
                                    this.backToSearch.IsVisible = true;
                                }
                            }
                            else if (Shared.Instance.IsEditBooking)
                            {
                                var UpdateResource = await ViewModel.UpdateBooking(Shared.Instance.SelectedResourceItem);
                                if (UpdateResource)
                                {
                                    Shared.Instance.SelectedAttendeesList = null;
                                    this.backToSearch.IsVisible = false;

                                    if(currentversion >= version_V9100 && !Shared.Instance.IsTimeZoneCheck && Shared.Instance.SelectedPropertyTimeZoneId != Shared.Instance.UserSpecificTimeZone)
                                    {
                                        ViewModel.Resource.StartTimeUpdated = Shared.Instance.SelectedPropertyStartTime;
                                        ViewModel.Resource.EndTimeUpdated = Shared.Instance.SelectedPropertyEndTime;
                                    }

                                    Application.Current.MainPage = new BookingConfirmation(ViewModel, false);
                                }
                                else
                                {
                                    Shared.Instance.SelectedAttendeesList = null;
                                    await this.DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Booking_BookError, MessageConstants.Alert_Ok);
                                    this.backToSearch.IsVisible = true;
                                }
                            }
                            else
                            {
                                // A new booking on a V8200 or later server.
                                var responseviewmodel = await ViewModel.BookResource();
                                if (responseviewmodel)
                                {
                                    Shared.Instance.SelectedAttendeesList = null;
                                    this.backToSearch.IsVisible = false;
                                    Application.Current.MainPage = new BookingConfirmation(ViewModel, false);
                                }
                                else
                                {
                                    Shared.Instance.SelectedAttendeesList = null;
                                    await this.DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Booking_BookError, MessageConstants.Alert_Ok);
                                    this.backToSearch.IsVisible = true;
                                }
                            }
                        }
                        else
                        {
                            // The server version is older than V8200, so the booking is always
                            // created through BookResource.
                            var responseviewmodel = await ViewModel.BookResource();
                            if (responseviewmodel)
                            {
                                Shared.Instance.SelectedAttendeesList = null;
                                this.backToSearch.IsVisible = false;
                                Application.Current.MainPage = new BookingConfirmation(ViewModel, false);
                            }
                            else
                            {
                                Shared.Instance.SelectedAttendeesList = null;
                                await this.DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Booking_BookError, MessageConstants.Alert_Ok);
                                this.backToSearch.IsVisible = true;
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // A failed booking or update call is only logged; no alert is shown for it.
                Crashes.TrackError(ex);
            }
        }

        #region Focused and Unfocused Methods
        /// <summary>
        /// Slides the scroll view up 120 units over 300 ms while the title has focus; the animation
        /// is not awaited.
        /// </summary>
        private void title_Focused(object sender, FocusEventArgs e)
        {
            scrlView.TranslateTo(0, -120, 300, Easing.SinInOut);
        }

        private void notes_Focused(object sender, FocusEventArgs e)
        {
            scrlView.TranslateTo(0, -120, 300, Easing.SinInOut);
        }

        /// <summary>
        /// Losing focus slides the scroll view back to its original position.
        /// </summary>
        private void title_Unfocused(object sender, FocusEventArgs e)
        {
            scrlView.TranslateTo(0, 00, 300, Easing.SinInOut);
        }

        private void notes_Unfocused(object sender, FocusEventArgs e)
        {
            scrlView.TranslateTo(0, 00, 300, Easing.SinInOut);
        }

        #endregion



        /// <summary>
        /// Goes back three levels, firing three animated pops without awaiting any of them.
        /// </summary>
        private void backToSearch_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync(true);
            Navigation.PopAsync(true);
            Navigation.PopAsync(true);
        }


        /// <summary>
        /// Searches client matters once the text has at least 3 characters and the field is
        /// searchable, and hides the list for shorter text. With "ab" the list hides and with "abc"
        /// a search runs. Searchable off with 3 or more characters does neither. Null text reaches
        /// Length in the second test and lands in the catch.
        /// </summary>
        private void ClientMastter_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (ViewModel.IsClientMatterTextSearchable && e.NewTextValue != null && e.NewTextValue.Length >= 3)
                {
                    ViewModel.LoadClientMatterMasterRecords(e.NewTextValue);
                }
                else if (e.NewTextValue == "" || e.NewTextValue.Length < 3)
                {
                    ViewModel.IsClientMatterListVisible = false;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Same 3-character rule as the client matter search, but with no searchable check, so any
        /// text of 3 or more characters triggers a search.
        /// </summary>
        private void CodeLookup_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (e.NewTextValue != null && e.NewTextValue.Length >= 3)
                {
                    ViewModel.LoadCodeLookupMasterRecords(e.NewTextValue);
                }
                else if (e.NewTextValue == "" || e.NewTextValue.Length < 3)
                {
                    ViewModel.IsCodeLookupListVisible = false;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
