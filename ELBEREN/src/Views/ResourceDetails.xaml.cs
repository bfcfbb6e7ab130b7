/*
 * Shows one resource's details for the current search and leads the user on to booking, add-on
 * services or attendees. The resource constructor copies the shared search criteria onto the
 * resource and binds it as the page context. OnAppearing then blocks the resource, loads auto
 * add-ons, works out whether participants are allowed and fetches services, and only then decides
 * which action buttons show. The page and its view model both read and write the shared singleton
 * Models.Shared.Instance, which holds the booking id, add-ons, flags and version strings. Below
 * the V8200 web app version, Continue can book a desk straight away, rebinding the page to the
 * view model while the booking runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ELBEREN.Models;
using ELBEREN.Models.Booking;
using ELBEREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Crashes;
using ELBEREN.Utilities;
using CommonServiceLocator;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResourceDetails : ContentPage
    {
        /// <summary>
        /// Parsed from the shared web app version and compared with BaseVersion6740 in the
        /// constructor to decide whether the attendees button is offered at all.
        /// </summary>
        public System.Version Currentversion { get; set; }
        public System.Version BaseVersion6740 { get; set; }

        /// <summary>
        /// Used as the attendees button caption for every language except the German locales, which
        /// get a fixed caption instead.
        /// </summary>
        public string AttendeesText
        {
            get
            {
                return GeneralConstants.AddText.ToUpper() + " " + GeneralConstants.ATTENDEES.ToUpper();
            }
        }

        public ResourceDetailViewModel ViewModel { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceDetails"/> class
        /// with default values.
        /// </summary>
        public ResourceDetails()
        {
            InitializeComponent();
            // The preference is lower-cased so that "de-DE" and "de-de" both match; German
            // captions are longer, so the time labels also get smaller fonts.
            var langPref = Models.Shared.Instance.User.LanguagePreference.ToLower();

            if (langPref == "de-at" || langPref == "de-ch" || langPref == "de-de")
            {
                btnAttendees.Text = "MITGLIED HINZUFÜGEN";

                StartTimeUpdated.FontSize = 12;
                StartEndTimeHifen.FontSize = 11;
                EndTimeUpdated.FontSize = 12;

            }
            else
            {
                btnAttendees.Text = AttendeesText;
            }
            NavigationPage.SetBackButtonTitle(this, GeneralConstants.BACK);

            // Each handler is subscribed through a SingleClick wrapper's Click method rather than
            // directly to the button's Clicked event.
            btnService.Clicked += new SingleClick((sender, e) => Service_Clicked(sender, e)).Click;
            btnContinue.Clicked += new SingleClick((sender, e) => Continue_Clicked(sender, e)).Click;
            btnAttendees.Clicked += new SingleClick((sender, e) => Attendees_Clicked(sender, e)).Click;

            // The Version constructor throws on a null or badly formed string, so an empty
            // WebAppVersion is treated as version 0.0.
            Currentversion = string.IsNullOrWhiteSpace(ELBEREN.Models.Shared.Instance.WebAppVersion) ? new System.Version() : new System.Version(ELBEREN.Models.Shared.Instance.WebAppVersion);
            // System.Version throws when the constant is not a well-formed version string, which
            // would fail page construction.
            BaseVersion6740 = new System.Version(GeneralConstants.WebAppVersion6740);

            // An empty web app version becomes 0.0, which sorts below any base that has a non-zero
            // part, so the button is hidden. OnAppearing later sets the button's visibility from
            // IsAllowParticipants, which replaces this choice.
            if (Currentversion < BaseVersion6740)
            {
                btnAttendees.IsVisible = false;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceDetails"/> class by calling default constructor.
        /// </summary>
        /// <param name="resourceDetail">resource object - the resource to which the details are to be shown</param>
        public ResourceDetails(Resource resourceDetail) : this()
        {
            try
            {
                // ViewModel is only set in this overload; OnAppearing, GetServicesForResource and
                // the booking path all dereference it, so the page is meant to be built through
                // this constructor.
                ViewModel = ServiceLocator.Current.GetInstance<ResourceDetailViewModel>();
                ViewModel.Resource = resourceDetail;

                // The resource passed in is changed in place, so the caller's object also carries
                // these search dates and times afterward.
                resourceDetail.BookingDate = Models.Shared.Instance.SearchCriteria.BookingDate;
                resourceDetail.StartDateTime = Models.Shared.Instance.SearchCriteria.BookingDate;
                resourceDetail.StartTime = Models.Shared.Instance.SearchCriteria.StartTime;
                resourceDetail.EndTime = Models.Shared.Instance.SearchCriteria.EndTime;

                resourceDetail.StartTimeUpdated = Models.Shared.Instance.SearchCriteria.StartTimeUpdated;
                resourceDetail.EndTimeUpdated = Models.Shared.Instance.SearchCriteria.EndTimeUpdated;

                // Windows line breaks become spaces and any remaining bare newlines are dropped:
                // "A\r\nB\nC" becomes "A B\nC" and then "A BC".
                resourceDetail.ResourceDescription = resourceDetail.ResourceDescription.Replace("\r\n", " ").Replace("\n", "");
                resourceDetail.ResourceTypeLabel = Models.Shared.Instance.ResourceLabel;
               
                resourceDetail.BookingDate = Models.Shared.Instance.SearchCriteria.BookingDate;
                // Reads the shared participants flag as it stands at construction; OnAppearing may
                // change that flag but only updates the attendees button, not this layout.
                capacityLayout.IsVisible = Models.Shared.Instance.IsAllowParticipants;
                // The resource stays busy until OnAppearing finishes or fails, and both of those
                // paths clear it.
                resourceDetail.IsBusy = true;
                // The other handlers cast BindingContext back to Resource, so they rely on the
                // context being the resource rather than the view model.
                BindingContext = resourceDetail;
                // This is not awaited, so the constructor returns before services arrive and its
                // try block cannot catch failures from the fetch; OnAppearing fetches services
                // again.
                Task.Run(async () => await Device.InvokeOnMainThreadAsync(async () => await GetServicesForResource()));

                var langPref = Models.Shared.Instance.User.LanguagePreference.ToLower();

                if (langPref.Equals("de-at")|| langPref.Equals("de-de") || langPref.Equals("de-ch"))
                {
                    StartTimeUpdated.FontSize = 12;
                    StartEndTimeHifen.FontSize = 11;
                    EndTimeUpdated.FontSize = 12;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        protected override async void OnAppearing()
        {
            // The context is the resource set by the constructor, unless a desk booking has
            // temporarily rebound the page to the view model.
            var resourceDetail = BindingContext as Resource;
            try
            {
                if (!string.IsNullOrWhiteSpace(Models.Shared.Instance.WebAppVersion))
                {
                    var WebAppVersion = new System.Version(Models.Shared.Instance.WebAppVersion);
                    var AppVersion_V8200 = new System.Version(GeneralConstants.AppVersion_V8200);
                    // From the V8200 web app version on, the page directly below this one is
                    // removed once. For a stack [A, B, C, this], Count is 4 and index 2 (C) is
                    // removed. For [A, this] the index is 0 and nothing is removed. The shared
                    // flag stops this from happening again on later appearances.
                    if (WebAppVersion >= AppVersion_V8200 && !Models.Shared.Instance.IsChargeBackFPToMobileServices)
                    {
                        int messagesIndex = 0;
                        List<Page> pageList = Navigation.NavigationStack.ToList();
                        if (pageList != null && pageList.Any())
                        {
                            for (int indexToBeRemoved = 0; indexToBeRemoved < pageList.Count; indexToBeRemoved++)
                            {
                                messagesIndex = pageList.Count - 2;
                                if (messagesIndex > 0 && messagesIndex == indexToBeRemoved)
                                {
                                    Navigation.RemovePage(pageList[indexToBeRemoved]);
                                    Models.Shared.Instance.IsChargeBackFPToMobileServices = true;
                                }
                            }
                        }
                    }
                    // base.OnAppearing sits inside this branch, so it runs only when a web app
                    // version is set.
                    base.OnAppearing();
                }

                BookingDate.Text = ViewModel.GetLongFormatDate(resourceDetail.BookingDate);

                // The resource is blocked before add-ons and services load, and the result is held
                // until the end to decide button visibility. It is held once per booking, as on the
                // services and booking pages: coming back to this page keeps the hold it has.
                var blockResourceResult = !string.IsNullOrWhiteSpace(Models.Shared.Instance.BookingId) || await ViewModel.BlockResource();
                await ViewModel.CheckAndGetResourceAutoAddons(resourceDetail.ResourceId);

                // The loader stays visible until GetServicesForResource hides it on the main
                // thread.
                ViewModel.IsLoaderVisibleinDetail = true;

                // When the page is reached from a floor plan, the shared participants flag is
                // taken from the matching resource type's AllowParticipants. If no type matches,
                // the flag keeps its earlier value.
                if (Models.Shared.Instance.FloorPlanToMobile != null &&
                !string.IsNullOrEmpty(Models.Shared.Instance.FloorPlanToMobile.PropertyId) &&
                !string.IsNullOrEmpty(Models.Shared.Instance.FloorPlanToMobile.ResourceTypeId))
                {
                    var resourcetypes = await ViewModel.GetResourceTypes(Models.Shared.Instance.FloorPlanToMobile.PropertyId);
                    if (resourcetypes != null && resourcetypes.Any())
                    {
                        var resource = resourcetypes.FirstOrDefault(x => x.ResourceTypeId == Models.Shared.Instance.FloorPlanToMobile.ResourceTypeId);

                        if (resource != null)
                            Models.Shared.Instance.IsAllowParticipants = resource.AllowParticipants;
                    }
                }

                // ConfigureAwait(false) lets the rest of this method resume off the UI thread,
                // which is why the final visibility changes are posted back to the main thread.
                await Task.Run(async () => await GetServicesForResource()).ConfigureAwait(false);
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Action buttons appear only if the block succeeded or a booking id already
                    // existed. This attendees setting overrides the version check made in the
                    // constructor.
                    btnAttendees.IsVisible = Models.Shared.Instance.IsAllowParticipants;
                    buttonLayout.IsVisible = blockResourceResult;
                    resourceDetail.IsBusy = false;
                });
            }
            catch (Exception ex)
            {
                // On failure the busy state is still cleared, but the button visibility set in
                // this method is left unchanged.
                resourceDetail.IsBusy = false;
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Retrieves the services from API for the resource.
        /// </summary>
        private async Task GetServicesForResource()
        {
            // ViewModel is assigned by the resource constructor. ConfigureAwait(false) can resume
            // off the UI thread, which is why the button changes below are marshalled back onto it.
            bool isServicesAvailable = await ViewModel.GetServices(ViewModel.Resource.ResourceId).ConfigureAwait(false);
            // The services button shows exactly when the fetch reports services, and the loader is
            // hidden in both cases.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (!isServicesAvailable)
                {
                    btnService.IsVisible = false;
                }
                else
                {
                    btnService.IsVisible = true;
                }
                 ViewModel.IsLoaderVisibleinDetail = false;
            });
        }

        /// <summary>
        /// Handles the BindingContextChanged event of the StackLayout control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void StackLayout_BindingContextChanged(object sender, EventArgs e)
        {
            try
            {
                StackLayout stackLayout = sender as StackLayout;
                // Old children are removed first so that a second binding-context change does not
                // duplicate the icons.
                stackLayout.Children.Clear();
     
                List<FeatureIcon> featureIcons = stackLayout.BindingContext as List<FeatureIcon>;
                if (featureIcons != null && featureIcons.Count > 0)
                {
                    StackLayout horizontalLayout = null;
                    int i = 0;
                    foreach (var featureIcon in featureIcons)
                    {
                        // Icons are laid out five to a row: with 7 icons, positions 0–4 fill the
                        // first row, and a new row starts at position 5 holding icons 5 and 6.
                        if (i % 5 == 0)
                        {
                            horizontalLayout = new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                HorizontalOptions = LayoutOptions.FillAndExpand
                            };
                            stackLayout.Children.Add(horizontalLayout);
                        }

                        var internalStackLayout = new StackLayout
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Spacing = 5,
                            Margin = 5
                        };
                        horizontalLayout.Children.Add(internalStackLayout);
                        // With no material icon name, the image is loaded from the API as ApiUrl +
                        // "/api/Image/FeatureIcons/" + file. Otherwise the name is drawn as text
                        // in the "Material" font.
                        if (string.IsNullOrEmpty(featureIcon.ResourceFeatureMaterialIconName))
                        {
                            internalStackLayout.Children.Add(new Image()
                            {
                                VerticalOptions = LayoutOptions.Start,
                                HorizontalOptions = LayoutOptions.Center,
                                HeightRequest = 20,
                                WidthRequest = 20,
                                Aspect = Aspect.AspectFit,
                                Source = Models.Shared.Instance.ApiUrl + "/api/Image/FeatureIcons/" +
                                    featureIcon.ImageFileUrl
                            });
                        }
                        else
                        {
                            internalStackLayout.Children.Add(new Label()
                            {
                                VerticalOptions = LayoutOptions.Start,
                                HorizontalOptions = LayoutOptions.Center,
                                HeightRequest = 20,
                                WidthRequest = 20,
                                Text = featureIcon.ResourceFeatureMaterialIconName,
                                FontFamily = "Material"
                            });
                        }

                        // Each icon has a micro-sized caption underneath that is cut off at the
                        // end when it is too long.
                        internalStackLayout.Children.Add(new Label()
                        {
                            VerticalOptions = LayoutOptions.Start,
                            HorizontalOptions = LayoutOptions.Center,
                            Text = featureIcon.FeatureIconName,
                            TextColor = Color.Black,
                            FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                            FontAttributes = FontAttributes.None,
                            LineBreakMode = LineBreakMode.TailTruncation
                        });
                        i++;
                    }
                }
                else
                {
                    // Runs for an empty list or a context that is not a List<FeatureIcon>. Nothing
                    // in this method makes the feature section visible again.
                    feature.IsVisible = false;
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Handles the Clicked event of the Continue control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private async void Continue_Clicked(object sender, EventArgs e)
        {
            // With an empty web app version this handler does nothing.
            if (!string.IsNullOrWhiteSpace(ELBEREN.Models.Shared.Instance.WebAppVersion))
            {
                var WebAppVersion = new System.Version(Models.Shared.Instance.WebAppVersion);
                var AppVersion_V8200 = new System.Version(GeneralConstants.AppVersion_V8200);
                if (WebAppVersion >= AppVersion_V8200)
                {
                    await Navigation.PushAsync(new ResourceBooking(BindingContext as Resource));
                }
                else
                {
                    string mobileIsTitleDisplayed = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Models.Shared.Instance.SpaceTypeId,  ViewModel.Resource.PropertyId, "Mobile_IsTitleDisplayed");
                    // The desk path is taken only for desks whose Mobile_IsTitleDisplayed setting
                    // is non-empty and parses as false; every other case opens the booking page.
                    if (Models.Shared.Instance.IsDesk && !string.IsNullOrEmpty(mobileIsTitleDisplayed) && !Convert.ToBoolean(mobileIsTitleDisplayed))
                    {
                        DeskBooking(ViewModel.Resource);
                    }
                    else
                    {
                        await Navigation.PushAsync(new ResourceBooking(BindingContext as Resource));
                    }
                }
            }
            
        }

        /// <summary>
        /// The page is rebound to the view model here while the booking runs, and back to the
        /// resource once it ends without leaving this page.
        /// </summary>
        public void DeskBooking(Resource resourceDetail)
        {
            try
            {
                ViewModel.Resource = resourceDetail;

                TimeSpanToTimeStringConverter timeConverter = new TimeSpanToTimeStringConverter();
                // Builds a range such as "09:00-10:00" from the start and end times, each
                // formatted for the device's time format.
                ViewModel.BookingTime = timeConverter.ConvertTimeSpanToDeviceTime(resourceDetail.StartTime) + "-" + timeConverter.ConvertTimeSpanToDeviceTime(resourceDetail.EndTime);
                ViewModel.Resource.BookingDate = Models.Shared.Instance.SearchCriteria.BookingDate;

                // The add-on count adds the shared add-ons to the auto add-ons, treating a null
                // list as zero: 2 add-ons and 3 auto add-ons give 5.
                int autoAddonCount = Models.Shared.Instance.ResourceAutoAddonsList != null && Models.Shared.Instance.ResourceAutoAddonsList.Count > 0 ? Models.Shared.Instance.ResourceAutoAddonsList.Count : 0;
                ViewModel.AddonCount = Models.Shared.Instance.Addons == null ? autoAddonCount : Models.Shared.Instance.Addons.Count() + autoAddonCount;
                BindingContext = ViewModel;
                string mobileTitleOption = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Models.Shared.Instance.SpaceTypeId, resourceDetail.PropertyId, "Mobile_TitleOption").ToString();

                // A title option of 2 uses the configured default title, falling back to the
                // display name when that is empty. A non-numeric option throws and ends in the
                // catch, which rebinds the resource.
                if (!string.IsNullOrEmpty(mobileTitleOption) && Convert.ToInt32(mobileTitleOption) == 2)
                {
                    string mobileDefaultTitle = AppSettingHelper.GetSettingValueBySpaceTypePropertyType(Models.Shared.Instance.SpaceTypeId, resourceDetail.PropertyId, "Mobile_DefaultTitle").ToString();
                    ViewModel.BookingTitle = !string.IsNullOrEmpty(mobileDefaultTitle) ? mobileDefaultTitle : ViewModel.DisplayName;
                }

                else
                {
                    ViewModel.BookingTitle = ViewModel.DisplayName;
                }

                // SubmitBooking is async void and not awaited, so DeskBooking returns at its first
                // await. Errors after that point are handled by SubmitBooking's own catch.
                SubmitBooking();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                BindingContext = resourceDetail;
            }
        }

        private async void SubmitBooking()
        {
            ViewModel.IsBusy = true;
            try
            {
                var isBookingSuccess = await ViewModel.BookResource();
                if (isBookingSuccess)
                {
                    ViewModel.IsBusy = false;
                    // On success the main page is replaced rather than pushed, so the confirmation
                    // page starts without this navigation stack.
                    Application.Current.MainPage = new BookingConfirmation(ViewModel, false);

                }
                else
                {
                    ViewModel.IsBusy = false;
                    await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Booking_BookError, MessageConstants.Alert_Ok);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            // Runs after success, failure or an exception, so the page is always bound back to the
            // resource when the booking attempt ends.
            ViewModel.IsBusy = false;
            BindingContext = ViewModel.Resource;
        }

        /// <summary>
        /// Handles the Clicked event of the Attendees control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private async void Attendees_Clicked(object sender, EventArgs e)
        {
            // Passes the bound resource; if the context is the view model at this moment, the cast
            // yields null.
            await Navigation.PushAsync(new AddAttendees(BindingContext as Resource));
        }

        /// <summary>
        /// Handles the Clicked event of the Service control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private async void Service_Clicked(object sender, EventArgs e)
        {
            if (Models.Shared.Instance.User.CanBookAddon)
            {
                // Shared add-ons are cleared before the services page opens, so each visit starts
                // with no add-ons selected.
                Models.Shared.Instance.Addons = null;
                await Navigation.PushAsync(new ResourceService(BindingContext as Resource));
            }
            else
            {
                await DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Service_Addons_NotAuthorized, MessageConstants.Alert_Ok);
            }
        }


    }
}
